using UnityEngine;

public sealed class GateThreshold : HKBehaviour
{	
	public Gate gate;		//	gate that will receive a miss signal
	
	void OnTriggerEnter(Collider trigger)
	{
		if(gate.visible && trigger.GetComponent<Player>())
		{
			gate.OnMiss();
		}
	}
}
