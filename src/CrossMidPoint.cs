/*
 * Midpoint trigger that tells a tagged racer's Vehicle whether it passed along the gate's forward
 * direction.
 */
using UnityEngine;

public class CrossMidPoint : MonoBehaviour {

	private Vehicle vehicle;
	
	public void OnTriggerEnter(Collider collider){
		
		if(collider.CompareTag("Player") || collider.CompareTag("Computer Player")){
			vehicle = collider.gameObject.GetComponent<Vehicle>();

			// A perpendicular crossing, where the dot product is exactly zero, counts as backward.
			if(Vector3.Dot(transform.forward, vehicle.GetMoveDirection().normalized) > 0){
				vehicle.CrossMidPoint(true);
			}else{
				vehicle.CrossMidPoint(false);
			}
		}
		
	}
	
}
