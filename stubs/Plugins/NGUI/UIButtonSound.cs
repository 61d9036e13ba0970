// Stand-in for NGUI 2.x's UIButtonSound: plays audioClip at volume/pitch through the scene's AudioListener on a click.
using UnityEngine;

public class UIButtonSound : MonoBehaviour {
	public AudioClip audioClip;
	public float volume = 1f;
	public float pitch = 1f;

	void OnClick() {
		if (!enabled || audioClip == null) return;
		AudioListener listener = (AudioListener)Object.FindObjectOfType(typeof(AudioListener));
		if (listener == null || !listener.enabled) return;
		AudioSource source = listener.GetComponent<AudioSource>();
		if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.PlayOneShot(audioClip, volume);
	}
}
