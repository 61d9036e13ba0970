/*
 * Spins a propeller mesh about its own forward axis every frame, at a rate taken from the first
 * WaterVehicleController found up the parent chain in Start; Start also swaps the renderer's
 * shader and caches the transform that OnUpdate uses.
 */
using UnityEngine;

public class BoatPropeller : HKBehaviour {
	public WaterVehicleController waterVehicle;
	private float distanceTraveled;
	private Transform cachedTransform;

	// Use this for initialization
	public void Start () {
		Transform parent = transform.parent;
		while(waterVehicle == null && parent != null){
			WaterVehicleController wvc = parent.GetComponent<WaterVehicleController>();
			if(wvc){
				waterVehicle = wvc;
			}else{
				parent = parent.parent;
			}
		}
		renderer.material.shader = Shader.Find ("Custom/Specular Probed");
		cachedTransform = transform;
	}
	
	// Update is called once per frame
	protected override void OnUpdate () {
		if(waterVehicle){
			if(waterVehicle.enabled){
				distanceTraveled = waterVehicle.DistanceTraveledLastFrame();
			}else{
				// A disabled controller still spins the propeller, at its maxSpeed value instead
				// of the distance moved.
				distanceTraveled = waterVehicle.maxSpeed;
			}
			distanceTraveled *= 26.17994f;
			cachedTransform.RotateAround (cachedTransform.forward, -distanceTraveled * 10.0f * Time.deltaTime);
		}
	}
}
