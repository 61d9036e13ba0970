/*
 * Finish-line trigger that stores the Vehicle of any collider tagged as a human or computer racer.
 */
using UnityEngine;

public class CrossFinishLine : MonoBehaviour {
	
	private Vehicle vehicle;
	
	public void OnTriggerEnter(Collider collider){
		
		if(collider.CompareTag("Player") || collider.CompareTag("Computer Player")){
			vehicle = collider.gameObject.GetComponent<Vehicle>();
		}
		
	}
	
}
