using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
[ExecuteInEditMode]
public class VehicleCameraController : HKBehaviour{
	public Transform target;			//the transform that the camera is following, i.e. the vehicle transform
	public Vehicle vehicle;				//the vehicle of the camera (so it can be on a specified player
	public float distance = 10.0f;		//the distance from the camera to the vehicle
	public float height = 5.0f;			//the height from the camera to the vehicle
	public float heightDamping = 2.0f;	//the floatsiness of the height
	public float rotationDamping = 3.0f;//the floatsiness of the rotation
	public float driftRotationDamping = 3.0f;
	public Vector3 centerOffset = new Vector3(0,0,0);		//the offset from the target to be centered on in the vehicle (for looking around simulators)
	public Vector3 rotationOffset = new Vector3(0,0,0);	//the rotational Offset of the center on the target to be centered on in the vehicle	

	private float wantedRotationAngle;
	private float wantedHeight;
	private float currentRotationAngle;
	private float currentHeight;
	private Quaternion currentRotation;
	private float reverse;//how much to rotate the camera
	private Transform cachedTransform;//because it's faster to get a memory reference from cpu cache than the unity cache thing
	private LayerMask layerMask;//the layermask to hit the camera up against
	private Vector3 origin;//the origin of the ray that calculates how far away to put the camera
	private float targetToCamDist;//the distance to put the camera from the ray intersection with the scene
	private Vector3 normal;//the normal of the ray intersection with the scene
	private Ray ray;//the ray concept
	private RaycastHit hit;//the info from the ray
	private CharacterController controller;//the characterController for the camera
	private bool reverseCamera;//should the camera be backwards?
	private Vector3 desiredCameraPos;//the position it wants to move to
	private Vector3 collisionPrevention;//the vector from the vehicle to the camera

	// Use this for initialization
	void Start () {
		cachedTransform = transform;//get memory location in cache
		controller = GetComponent<CharacterController>();
		if (target)
			AlignToTarget (true);//teleport the camera to the car
		layerMask = 1 << LayerMask.NameToLayer("Wall");
	}

	protected override void OnUpdate () {
		// Early out if we don't have a target
		if (!target)
			return;		
		AlignToTarget (false);//float the camera in the right direction
	}

	private void AlignToTarget (bool immediate){//float the camera with the player based on the movement
		if((vehicle == null || vehicle.GetForwardVelocity () >= 0.0f) && !reverseCamera){//forward
			reverse = 0;
		}else{//backwards
			reverse = 180.0f;
		}
		//calculate the height and rotation the camera wants to be at
		wantedRotationAngle = reverse + target.eulerAngles.y;
		wantedHeight = target.position.y + centerOffset.y + height;
		
		currentRotationAngle = cachedTransform.eulerAngles.y;
		currentHeight = cachedTransform.position.y;
		if(vehicle != null && vehicle.IsDrifting()){
			currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, driftRotationDamping * Time.deltaTime);
		}else{
			currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		}
		
		
		//Slerp the height is immediate, or over some seconds
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, immediate ? 1 : heightDamping * Time.deltaTime);
		
		//Create the Quaternion for a euler angle
		currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		//Get the position we want to move to for the camera
		desiredCameraPos = target.position;
		//Move that position back "distance" units
		desiredCameraPos -= currentRotation * Vector3.forward * distance;
		//specify the height to be the slerped one
		desiredCameraPos = new Vector3(desiredCameraPos.x, currentHeight, desiredCameraPos.z);
		//Move the camera controller there and look in that direction
		controller.Move (desiredCameraPos - cachedTransform.position);
		cachedTransform.LookAt(target.position + centerOffset);

		if(Vector3.Distance (cachedTransform.position, desiredCameraPos) > distance + 1.0f){
			controller.transform.position = desiredCameraPos;
		}
	}

	public void FinishedRace(Vehicle v){
		if(v == vehicle)
			reverseCamera = true;
	}
}
