/*
 * Sets the volume of every AudioSource and UIButtonSound on its object. The value is the first
 * player's saved UI, FX or music setting, chosen by volumeType, times level and the matching Prefs
 * multiplier. Without PersistentData.Sing, each setting defaults to 1. This runs at Start and
 * whenever UpdateVolume is called, so changed settings take effect only then.
 */
using UnityEngine;
using System.Linq;

public sealed class VolumeController : MonoBehaviour
{	
	public VolumeType volumeType;
	public float level = 1.0f;
	
	/// <summary>
	/// Because this is static, it scales Music sources on every controller, but only as each one
	/// next runs UpdateVolume. Overlay sources ignore it.
	/// </summary>
	public static float musicVolumeOverride = 1f;
	
	void Start()
	{
		UpdateVolume();
	}
	
	public void UpdateVolume()
	{
		AudioSource[] audioSources = GetComponents<AudioSource>();
		UIButtonSound[] uiButtonSounds = GetComponents<UIButtonSound>();
		
		float uiMultiplier = 1.0f;
		float fxMultiplier = 1.0f;
		float musicMultiplier = 1.0f;
		
		// If the data is present, use it. Otherwise use default volumes.
		if(PersistentData.Sing)
		{
			uiMultiplier = PersistentData.Sing.players[0].uiVolume;
			fxMultiplier = PersistentData.Sing.players[0].fxVolume;
			musicMultiplier = PersistentData.Sing.players[0].musicVolume;
		}
		
		switch(volumeType)
		{
			case VolumeType.UI:
			    audioSources.ForEach(a => a.volume = Mathf.Max(0.0f, (uiMultiplier * level * Prefs.UI_VOLUME_MULTIPLIER)));
				uiButtonSounds.ForEach(b => b.volume = Mathf.Max(0.0f, (uiMultiplier * level * Prefs.UI_VOLUME_MULTIPLIER)));
				break;
			case VolumeType.FX:
			    // Example: an fxVolume of 0.8 at level 1 with FX_VOLUME_MULTIPLIER 0.5 gives 0.4.
			    // Mathf.Max floors the result at zero but sets no upper bound here.
			    audioSources.ForEach(a => a.volume = Mathf.Max(0.0f, fxMultiplier * level * Prefs.FX_VOLUME_MULTIPLIER));
				uiButtonSounds.ForEach(b => b.volume = Mathf.Max(0.0f, (fxMultiplier * level * Prefs.FX_VOLUME_MULTIPLIER)));
				break;
			case VolumeType.Music:
			    audioSources.ForEach(a => a.volume = Mathf.Max(0.0f, (musicMultiplier * level * Prefs.MUSIC_VOLUME_MULTIPLIER * musicVolumeOverride)));
				uiButtonSounds.ForEach(b => b.volume = Mathf.Max(0.0f, (musicMultiplier * level * Prefs.MUSIC_VOLUME_MULTIPLIER * musicVolumeOverride)));
				break;
			case VolumeType.Overlay:
			    // Overlay uses half the music setting and leaves out musicVolumeOverride. Example:
			    // a music setting of 1.0 at level 1 gives 0.5.
			    audioSources.ForEach(a => a.volume = Mathf.Max(0.0f, ((musicMultiplier * 0.5f) * level  * Prefs.MUSIC_VOLUME_MULTIPLIER)));
				uiButtonSounds.ForEach(b => b.volume = Mathf.Max(0.0f, ((musicMultiplier * 0.5f) * level  * Prefs.MUSIC_VOLUME_MULTIPLIER)));
				break;
		}
	}
}
