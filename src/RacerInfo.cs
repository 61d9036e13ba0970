/*
 * Per-racer tuning and asset data set in the inspector. SetVehicleValues copies the eleven driving
 * stats onto a Vehicle, and SetupVehicle applies them to the Vehicle on the genericVehicle object.
 */
using UnityEngine;

public class RacerInfo : MonoBehaviour {
	/// <summary>
	/// Copied to the Vehicle with the other stats; it is 2 unless set in the inspector.
	/// </summary>
	public float boostMultiplier = 2f;

	public float maxSpeed;
	public float maxReverseSpeed;
	public float maxTurningAngle;

	public float acceleration;
	public float decceleration;

	public float maxTurnSpeed;

	public float driftMaxTurnAngle;
	public float driftMinTurnAngle;
	public float maxDriftSpeed;
	public float grip;
		
	public Vector3 vehicleMeshOffset = Vector3.zero;

	public Mesh vehicleMesh;
	public Material vehicleMaterial;

	public Mesh AvatarMesh;
	public Material AvatarMaterial;

	public Animation[] characterAnimations;
	public AudioClip[] characterAudioClips;
	public AudioClip[] vehicleAudioClips;

	public GameObject genericVehicle;
	public void SetVehicleValues(Vehicle vehicle) {
		vehicle.maxSpeed			= this.maxSpeed;
		vehicle.maxReverseSpeed		= this.maxReverseSpeed;
		vehicle.maxTurningAngle		= this.maxTurningAngle;
		vehicle.acceleration		= this.acceleration;
		vehicle.decceleration		= this.decceleration;
		vehicle.maxTurnSpeed		= this.maxTurnSpeed;
		vehicle.driftMaxTurnAngle	= this.driftMaxTurnAngle;
		vehicle.driftMinTurnAngle	= this.driftMinTurnAngle;
		vehicle.maxDriftSpeed		= this.maxDriftSpeed;
		vehicle.grip				= this.grip;
		vehicle.boostMultiplier 	= this.boostMultiplier;
	}
	public void SetVehicleMeshPosition(Transform vehicleMesh){
		// Adds the offset to the current local position, so each call shifts the mesh by the
		// offset again.
		vehicleMesh.localPosition += vehicleMeshOffset;
	}
	
	public void SetupVehicle(){
		// genericVehicle must be assigned and must carry a Vehicle component.
		Vehicle vehicle = genericVehicle.GetComponent<Vehicle>();
		
		SetVehicleValues(vehicle);
	}	
}
