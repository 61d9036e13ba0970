using UnityEngine;
using System.Collections;

public sealed class HiddenItem : HKBehaviour 
{	
	bool collected = false;					//	true when the player has touched the item	
	AdventureTracker adventureTracker;
	
	public Vector3 offsetRotation;			//	applied to the item's start rotation
	public Vector3 offsetCenter;			//	moves the item in local space
	public float revolutionsPerSecond = 0.25f;
	
	void Start()
	{
		transform.localRotation *= Quaternion.Euler(offsetRotation);
		transform.localPosition += offsetCenter;
		
		adventureTracker = this.Find<AdventureTracker>();
		if(!adventureTracker)
		{
			DestroyImmediate(this);
		}
	}
	
	void OnTriggerEnter(Collider trigger)
	{
		// Return if the player has already collected the star
		if(collected)
		{
			return;
		}
		
		if(trigger.gameObject.GetComponent<Player>())
		{
			collected = true;
			// Set item as discovered 
			adventureTracker.OnItemFound();
			// Collecting the star 
			StartCoroutine(CollectItem(trigger.gameObject));
		}
	}
	
	IEnumerator CollectItem(GameObject player)
	{
		transform.parent = player.transform;							// make the star a child of the player
		
		gameObject.MoveTo(Vector3.up * 2.0f, 0.5f, 0.0f, EaseType.easeOutCubic);
		gameObject.ScaleTo(Vector3.one * 0.75f, 0.5f, 0.0f, EaseType.easeOutCubic);
		
		gameObject.MoveTo(Vector3.zero, 0.5f, 0.5f, EaseType.easeInCubic);		// Moving the star into the player before disappearing
		gameObject.ScaleTo(Vector3.zero, 0.5f, 0.5f, EaseType.easeInOutCubic);
		
		float countdownTime = 0.0f;
		while(countdownTime < 1.1f)
		{
			if(!IsPaused)
			{
				countdownTime += Time.deltaTime;
			}
			
			yield return null;
		}
		gameObject.SetActive(false);
	}
	
	protected override void OnUpdate ()
	{
		transform.Rotate(Quaternion.Euler(offsetRotation) * Vector3.up, revolutionsPerSecond * Time.deltaTime * 360);
	}
}
