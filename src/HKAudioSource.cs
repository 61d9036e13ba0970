/*
 * Copies an AudioSource's settings onto a new AudioSource on this object, starts it if the
 * original was playing, and remembers the original's transform. Each UpdatePosition call then sets
 * this object's local position to the vector from the original source to the nearest given racer.
 */
using UnityEngine;

public class HKAudioSource : HKBehaviour
{
	AudioSource myAudioSource;
	public Transform originalAudioSourceTransform;
	Transform cachedTransform;
	int i;
	Vector3 nearestOffset;
	
	public void SetAudioSource(AudioSource originalAudioSource)
	{
		cachedTransform = transform;
		myAudioSource = GetComponent<AudioSource>();
		myAudioSource = gameObject.AddComponent<AudioSource>();

		myAudioSource.volume = originalAudioSource.volume;
		myAudioSource.pitch = originalAudioSource.pitch;
		myAudioSource.clip = originalAudioSource.clip;
		myAudioSource.time = originalAudioSource.time;
		myAudioSource.loop = originalAudioSource.loop;
		myAudioSource.ignoreListenerVolume = originalAudioSource.ignoreListenerVolume;
		myAudioSource.playOnAwake = originalAudioSource.playOnAwake;
		myAudioSource.ignoreListenerPause = originalAudioSource.ignoreListenerPause;
		myAudioSource.velocityUpdateMode = originalAudioSource.velocityUpdateMode;
		myAudioSource.panLevel = originalAudioSource.panLevel;
		myAudioSource.bypassEffects = originalAudioSource.bypassEffects;
		
		myAudioSource.dopplerLevel = originalAudioSource.dopplerLevel;
		myAudioSource.spread = originalAudioSource.spread;
		myAudioSource.priority = originalAudioSource.priority;
		myAudioSource.mute = originalAudioSource.mute;
		myAudioSource.minDistance = originalAudioSource.minDistance;
		myAudioSource.pan = originalAudioSource.pan;
		myAudioSource.rolloffMode = originalAudioSource.rolloffMode;
		myAudioSource.maxDistance = originalAudioSource.maxDistance;
		myAudioSource.minDistance = originalAudioSource.minDistance;
		myAudioSource.dopplerLevel = originalAudioSource.dopplerLevel;
		 
		if(originalAudioSource.isPlaying)
		{
			myAudioSource.Play();		
		}
		
		originalAudioSourceTransform = originalAudioSource.transform;
	}
	
	public void UpdatePosition(Transform[] racerTransformArray)
	{
		// Skips the update before SetAudioSource has run or once the original's transform is
		// destroyed. Otherwise the array needs at least one racer, because index 0 is read first.
		if(originalAudioSourceTransform)
		{
			// Find nearest racer
			nearestOffset = racerTransformArray[0].position - originalAudioSourceTransform.position;
			for (i = 1; i < racerTransformArray.Length; i++)
			{
				// Comparing squared lengths gives the same order as comparing lengths, without a
				// square root. Ties keep the earlier racer. Example: with the source at the origin
				// and racers at (3,0,0) and (0,0,1), the squared lengths are 9 and 1, so the
				// offset becomes (0,0,1).
				if (nearestOffset.sqrMagnitude > (racerTransformArray[i].position - originalAudioSourceTransform.position).sqrMagnitude)
				{
					nearestOffset = racerTransformArray[i].position - originalAudioSourceTransform.position;
				}
			}
			cachedTransform.localPosition = nearestOffset;
		}
	}
}
