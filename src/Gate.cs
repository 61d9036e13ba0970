/*
 * Tells the AdventureTracker when the player passes through this gate, but only while Show has set
 * visible and before Hide clears it. A separate threshold trigger calls OnMiss when the player
 * goes past the gate instead. While the gate is being rendered, it eases its rotation toward the
 * current camera.
 */
using UnityEngine;

public sealed class Gate : HKBehaviour 
{	
	public int gateIndex;
	[HideInInspector]
	public bool visible = false;
	AdventureTracker adventureTracker;
	
	void Start()
	{
		adventureTracker = this.Find<AdventureTracker>();
		if(!adventureTracker)
		{
			DestroyImmediate(this);
		}
	}
	
	void OnTriggerEnter(Collider trigger)
	{
		if(visible && trigger.GetComponent<Player>())
		{
			adventureTracker.OnGateEnter(gateIndex);
		}
	}
	
	void OnWillRenderObject()
	{
		Camera camera = Camera.current;
		
		if(camera == null)
		{
			return;
		}
		
		Vector3 direction = camera.transform.position - transform.position;
		
		if(direction.magnitude > 0.25f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(Quaternion.LookRotation(direction).eulerAngles.ScaleBy(Vector3.up)), Time.deltaTime * 4.0f);
		}
	}
	
	public void OnMiss()
	{
		adventureTracker.OnGateMissed(gateIndex);
	}
	
	public void Show()
	{
		visible = true;
		
		iTween.Stop(gameObject);
		// Show starts the gate at GATE_SCALE_VALUE times unit scale and tweens it to unit scale
		// over GATE_SCALE_TIME seconds. Stopping the gate's tweens first keeps an earlier Show or
		// Hide from fighting this one.
		gameObject.transform.localScale = Vector3.one * Prefs.GATE_SCALE_VALUE;
		gameObject.ScaleTo(Vector3.one, Prefs.GATE_SCALE_TIME, 0.0f);
		gameObject.ColorTo(Color.white, 1.0f, 0.0f);
	}
	
	public void Hide()
	{
		visible = false;
		
		iTween.Stop(gameObject);
		gameObject.ColorTo(Color.clear, 1.0f, 0.0f);
	}
}
