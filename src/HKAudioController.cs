/*
 * Keeps an ordered list of AudioSources, addressed by index, and forwards play, stop, pitch, loop
 * and volume calls to them. Each added source gets a fresh VolumeController with the given type
 * and level. Pausing records which sources were playing and pauses them all; resuming replays only
 * the recorded ones, so a pause has to come before any resume. Removing the last source destroys
 * this game object.
 */
using UnityEngine;
using System.Collections;

public class HKAudioController : HKBehaviour
{
	/// <summary>
	/// This stays null until OnPause or Pause first runs, so OnPlay and UnPause need a pause call
	/// before them.
	/// </summary>
	bool[] isAudioSourcePlaying;
	/// <summary>
	/// Sources are kept in the order they were added. DestroyAudioSource shifts later indexes down,
	/// so removing index 1 of three makes the old index 2 become 1.
	/// </summary>
	ArrayList audioSource = new ArrayList();
	
	public void AddAudioSource(AudioSource movingAudioSource, VolumeType type, float multiplier = 1)
	{
		audioSource.Add(movingAudioSource);
		
		
		// Any existing VolumeController is removed before the new one is added, so SetVolume's
		// GetComponent finds the one holding the new type and level.
		DestroyImmediate(movingAudioSource.GetComponent<VolumeController>());
		VolumeController newController = movingAudioSource.gameObject.AddComponent<VolumeController>();
		newController.volumeType = type;
		newController.level = multiplier;
	}
	
	public void SetAudioClip(int index, AudioClip audioClip, VolumeType type, float multiplier = 1)
	{
		AudioSource source = (AudioSource)audioSource[index];
		source.clip = audioClip;
		
		DestroyImmediate(source.GetComponent<VolumeController>());
		VolumeController newController = source.gameObject.AddComponent<VolumeController>();
		newController.volumeType = type;
		newController.level = multiplier;
	}
	
	protected override void OnPause(PauseController controller)
	{
		// A new array is made on each pause. Sources added after the pause fall outside its
		// length, and the resume loops' length check skips them.
		isAudioSourcePlaying = new bool[audioSource.Count];
		for (int i = 0; i < audioSource.Count; i++)
		{
			if (((AudioSource)audioSource[i]).isPlaying) isAudioSourcePlaying[i] = true;
			((AudioSource)audioSource[i]).Pause();
		}
	}
	
	public void Pause()
	{
		isAudioSourcePlaying = new bool[audioSource.Count];
		for (int i = 0; i < audioSource.Count; i++)
		{
			if (((AudioSource)audioSource[i]).isPlaying) isAudioSourcePlaying[i] = true;
			((AudioSource)audioSource[i]).Pause();
		}
	}
	
	protected override void OnPlay(PauseController controller)
	{
		for (int i = 0; i < audioSource.Count && i < isAudioSourcePlaying.Length; i++)
		{
			if (isAudioSourcePlaying[i]) ((AudioSource)audioSource[i]).Play();
		}
	}
	
	public void UnPause()
	{
		for (int i = 0; i < audioSource.Count && i < isAudioSourcePlaying.Length; i++)
		{
			if (isAudioSourcePlaying[i]) ((AudioSource)audioSource[i]).Play();
		}
	}
	
	public void Play(int index)
	{
		((AudioSource)audioSource[index]).Play();
	}
	
	public AudioClip GetAudioClip(int index)
	{
		return ((AudioSource)audioSource[index]).clip;
	}
	
	/// <summary>
	/// PlayDelayed reads the delay as seconds, so this overload can only pass whole seconds.
	/// </summary>
	public void Play(int index, ulong delay)
	{
		((AudioSource)audioSource[index]).PlayDelayed(delay);
	}

	public void PlayOneShot(int index, AudioClip audioClip)
	{
		((AudioSource)audioSource[index]).PlayOneShot(audioClip);
	}

	public void Loop(int index, bool loop)
	{
		((AudioSource)audioSource[index]).loop = loop;
	}
	
	public void Stop(int index)
	{
		((AudioSource)audioSource[index]).Stop();
	}
	
	public void SetVolume(int index, VolumeType type, float multiplier = 1)
	{
		VolumeController volumeController;
		volumeController = ((AudioSource)audioSource[index]).GetComponent<VolumeController>();
		volumeController.volumeType = type;
		volumeController.level = multiplier;
		// UpdateVolume applies the new type and level at once; otherwise they would only apply
		// when the controller next updates its volume.
		volumeController.UpdateVolume();
	}
	
	public void SetPitch(int index, float pitch)
	{
		((AudioSource)audioSource[index]).pitch = pitch;
	}
	
	public void DestroyAudioSource(int index)
	{
		// Destroys the source's whole game object, not just the component, then closes the gap in
		// the list.
		Destroy(((AudioSource)audioSource[index]).gameObject);
		audioSource.RemoveAt(index);
		if (audioSource.Count == 0) Destroy(gameObject);
	}

	internal bool IsAudioPlaying(int index)
	{
		return ((AudioSource)audioSource[index]).isPlaying;
	}
}
