/*
 * Marks its collectable as missed when a player crosses this trigger before picking it up.
 */
using UnityEngine;

public sealed class CollectableThreshold : HKBehaviour
{
	public Collectable collectable;

	void OnTriggerEnter(Collider trigger)
	{
		if (!collectable.collected && trigger.GetComponent(typeof(Player)))
		{
			collectable.OnMiss();
		}
	}
}
