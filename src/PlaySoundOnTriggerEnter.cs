/*
 * Plays sound 0 of its HKAudioController on a trigger entry after more than three seconds of
 * OnUpdate time, if it isn't already playing, then disables the component.
 */
using UnityEngine;

public class PlaySoundOnTriggerEnter : HKBehaviour
{
	const float TIME_BEFORE_ACTIVE = 3.0f;
	HKAudioController audioController;
	float timeSinceStart;
	
	public void SetAudioController(HKAudioController ac)
	{
		audioController = ac;
	}
	
	protected override void OnUpdate ()
	{
		base.OnUpdate ();
		timeSinceStart += Time.deltaTime;
	}
	
	public void OnTriggerEnter()
	{
		if (timeSinceStart > TIME_BEFORE_ACTIVE && !audioController.IsAudioPlaying(0))
		{
			audioController.Play(0);
			enabled = false;
		}
	}
}
