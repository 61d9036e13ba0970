/*
 * Runs a ripple simulation on an integer height grid, alternating between buffer1 and buffer2, and
 * shows it on the water material through a texture. Start builds the grid and a black texture and
 * launches a coroutine. Every waterDelta seconds the coroutine advances the grid, converts it to
 * colors and uploads them. A left click that hits the water layer writes a splash value into
 * buffer1, and later steps spread it outward.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// basic water ripple simulation
/// </summary>
public class RippleMap : HKBehaviour {
	public int width;
	public int height;
	public float damping;
	public Material waterMaterial;
	public LayerMask waterLayer;
	public float waterDelta;
	public float splashForce;

	private Mesh waterMesh;
	public Texture2D texBuffer;
	private RaycastHit hit;
	/// <summary>
	/// Grids are indexed [x, y], width by height, and hold signed heights.
	/// </summary>
	private int[,] buffer1;
	private int[,] buffer2;
	private bool useBuffer1 = true; //toggle for processing buffer

	// Use this for initialization
	private void Start () {

		waterMesh = GetComponent<MeshFilter>().sharedMesh;

		// The texture starts opaque black, which matches an all-zero grid.
		Color32[] resetColors = new Color32[width * height];
		buffer1 = new int[width, height];

		for (int i = 0; i < resetColors.Length; i++){
			resetColors[i] = new Color32(0, 0, 0, 255);
		} 

		for(int i=0; i<buffer1.GetLength(0); i++){
			for(int j=0; j<buffer1.GetLength(1); j++){
				buffer1[i,j]=0;
			}
		}
		
		buffer2 = new int[width, height];
		
		damping = Mathf.Clamp(damping, 0, 1);

		//gpu texture buffer
		texBuffer = new Texture2D(width, height, TextureFormat.ARGB32, false);
		texBuffer.SetPixels32(resetColors);
		// Clamp wrapping keeps ripples at one edge from bleeding into the opposite edge when the
		// texture is sampled.
		texBuffer.wrapMode = TextureWrapMode.Clamp;
		texBuffer.Apply();
		
		// Every Apply on this texture shows the new state on the material.
		waterMaterial.mainTexture = texBuffer;

		StartCoroutine(WaterPhysics());
	}
	
	protected override void OnUpdate () {
		if(Input.GetMouseButtonDown(0)){
			CheckCollision(Camera.main.ScreenPointToRay(Input.mousePosition));
		}
	}
	
	/// <summary>
	/// handles the water physics animations as a coroutine (call less frames).
	/// </summary>
	/// <returns>The physics.</returns>
	private IEnumerator WaterPhysics(){
		//handle ripples always, but slow down the frame rate
		while(true){
			//swap buffers for ripple simulation
			if(useBuffer1){
				// Each step writes into the buffer that held the state two steps back and reads
				// the other buffer as the previous state; then the roles swap.
				buffer1 = ProcessWater(buffer2, buffer1);
				texBuffer.SetPixels32(ConvertBuffer(buffer1));
				texBuffer.Apply();
			} else {
				buffer2 = ProcessWater(buffer1, buffer2);
				texBuffer.SetPixels32(ConvertBuffer(buffer2));
				texBuffer.Apply();
			}
			
			useBuffer1 = !useBuffer1;
			
			// Steps are waterDelta seconds apart, so the simulation runs slower than the frame
			// rate when that delay is longer than a frame.
			yield return new WaitForSeconds(waterDelta); //change for faster/slower
		}
	}

	/// <summary>
	/// Converts the buffer each coro loop.
	/// </summary>
	/// <returns>The buffer.</returns>
	/// <param name="buffer">Buffer.</param>
	private Color32[] ConvertBuffer(int[,] buffer){
		// Grid cell (x, y) goes to pixel x + y * width, the row order that SetPixels32 takes.
		Color32[] newBuffer = new Color32[buffer.Length];

		for(int x=0; x<buffer.GetLength(0); x++){
			for(int y=0; y<buffer.GetLength(1); y++){
				// Each channel scales height by splashForce / 2 with factors 0.5, 0.3 and 1;
				// height 100 with splashForce 2 gives red 50, green 30 and blue 100. Results
				// outside 0 to 255 are not clamped before the byte cast.
				newBuffer[x+y*width] = new Color32((byte)(buffer[x,y]/2f * splashForce * 0.5f), (byte)(buffer[x,y]/2f * splashForce * 0.3f), (byte)(buffer[x,y]/2f * splashForce), 255);
			}
		}

		return newBuffer;

	}
	
	/// <summary>
	/// Processes the water each coro loop.
	/// </summary>
	/// <returns>The water.</returns>
	/// <param name="source">Source.</param>
	/// <param name="destination">Destination.</param>
	private int[,] ProcessWater(int[,] source, int[,] destination){

		// Border cells are never written, so every neighbor index stays inside the grid.
		for(int i=1; i < width-2; i++){
			for(int j=1; j < height-2; j++){
				// The new height is half the sum of the four neighbors minus this cell's height
				// from two steps back; neighbors 40, 0, 0 and 0 over an old value of 10 give 20 -
				// 10 = 10.
				destination[i, j] = (source[i-1, j] + 
				                     source[i+1, j] + 
				                     source[i, j-1] + 
				                     source[i, j+1])/2 - destination[i, j];
				
				// Subtracts one thirty-second of the value with an arithmetic shift; 64 becomes
				// 62, and positive values under 32 are unchanged.
				destination[i, j] -= destination[i, j] >> 5;
			}
		}
		
		return destination;
	}
	
	/// <summary>
	/// Checks for collisions with the water, with mesh collider layer enabled.
	/// The incoming ray is taken from mouse click.
	/// </summary>
	/// <param name="ray">Ray.</param>
	private void CheckCollision(Ray ray){
		Bounds bounds = waterMesh.bounds;
		
		//if we hit a pixel, do stuff below
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, waterLayer)){		
			//splash at the point on the buffer
			int xpos = 30;
			// The splash always lands at cell (30, 30), so width and height must exceed 30.
			int ypos = 30;

			SplashAtPoint(xpos, ypos);
		}
	}
	
	/// <summary>
	/// sets the water buffer pixels to splash out.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void SplashAtPoint(int x, int y){
		//add a drop spot somewhere in the middle
		int dropForce = (int)splashForce;

		// Replaces the height in buffer1 at that cell with splashForce truncated to an int.
		buffer1[x, y] = dropForce;
	}
}
