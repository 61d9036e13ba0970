// Stand-in for Unity's AudioClip, AudioSource and AudioListener: no sound is made; a source counts as playing
// while its clip's length runs (measured on Time.time), as Unity reports it.
using System;

namespace UnityEngine
{
	public enum AudioVelocityUpdateMode { Auto }
	public enum AudioRolloffMode { Logarithmic }

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		/// <summary>Seconds.</summary>
		public float length => frequency > 0 ? samples / (float)frequency : 0f;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, pan, panLevel = 1f, spread, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume, ignoreListenerPause, bypassEffects;
		public int priority = 128;
		public AudioVelocityUpdateMode velocityUpdateMode;
		public AudioRolloffMode rolloffMode;
		bool playing;
		float startedAt, position, oneShotsEnd = float.NegativeInfinity;

		/// <summary>Clip position in seconds: where Play started from plus the time since (scaled by pitch).</summary>
		float Position => playing ? position + Math.Max(0f, Time.time - startedAt) * Math.Abs(pitch) : position;
		bool ClipRunning => playing && clip != null && (loop || Position < clip.length);
		public bool isPlaying => ClipRunning || Time.time < oneShotsEnd;
		public float time
		{
			get
			{
				float p = Position, len = clip != null ? clip.length : 0f;
				return len <= 0f ? 0f : loop ? p % len : ClipRunning || !playing ? Math.Min(p, len) : 0f;
			}
			set { position = Math.Max(0f, value); startedAt = Time.time; }
		}
		/// <summary>Starts the clip; after Pause it goes on from where it stopped, else from the start (or from a set time).</summary>
		public void Play()
		{
			if (playing || (clip != null && position >= clip.length)) position = 0f;
			playing = true;
			startedAt = Time.time;
		}
		public void PlayDelayed(float delay) { Play(); startedAt = Time.time + delay; }
		public void Pause() { position = time; playing = false; }
		public void Stop() { playing = false; position = 0f; oneShotsEnd = float.NegativeInfinity; }
		// Unity starts a playOnAwake source when it comes alive or is enabled again, and stops it when disabled.
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() => Stop();
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null) oneShotsEnd = Math.Max(oneShotsEnd, Time.time + clip.length / Math.Abs(pitch));
		}
	}

	public class AudioListener : Behaviour { }
}
