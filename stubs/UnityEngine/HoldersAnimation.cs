// Stand-in for Unity's Animator, RuntimeAnimatorController, legacy Animation/AnimationState/AnimationClip, ParticleSystem
// and ParticleEmitter: no pose or particle is computed; they hold parameters and play state (clip time runs on Time.time).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default, Loop }

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion = true;
		// Parameters by name; a shallow field copy (Instantiate) gets its own table at first use.
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		Animator owner;
		Dictionary<string, object> Parameters { get { if ((object)owner != this) { parameters = new Dictionary<string, object>(parameters); owner = this; } return parameters; } }
		public void SetBool(string name, bool value) => Parameters[name] = value;
		public void SetFloat(string name, float value) => Parameters[name] = value;
		public float GetFloat(string name) => Parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		float banked, stamp, rate = 1f;
		bool on;
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode;
		public float length => clip != null ? clip.length : 0f;
		bool Ends => wrapMode != WrapMode.Loop;
		/// <summary>Seconds into the clip: advances by speed while enabled; a state that does not loop ends at its length.</summary>
		public float time
		{
			get { return on ? banked + (Time.time - stamp) * rate : banked; }
			set { banked = value; stamp = Time.time; }
		}
		public float speed { get { return rate; } set { time = time; rate = value; } }
		public bool enabled { get { return on && !(Ends && time >= length); } set { time = time; on = value; } }
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		Animation owner;
		// A shallow field copy (Instantiate) gets its own states at first use.
		List<AnimationState> States { get { if ((object)owner != this) { states = states.Select(s => s.Copy()).ToList(); owner = this; } return states; } }
		public AnimationState this[string name] => States.Find(s => s.name == name);
		public bool isPlaying => States.Any(s => s.enabled);
		public void AddClip(AnimationClip clip, string newName)
		{
			var s = this[newName];
			if (s == null) States.Add(s = new AnimationState { name = newName });
			s.clip = clip;
			s.wrapMode = clip.wrapMode;
		}
		/// <summary>Plays the named state from its start and stops the others.</summary>
		public bool Play(string name)
		{
			var state = this[name];
			if (state == null) return false;
			foreach (var s in States) s.enabled = false;
			state.time = 0f;
			state.enabled = true;
			return true;
		}
		public IEnumerator GetEnumerator() => States.ToList().GetEnumerator();
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying => playing;
		IEnumerable<ParticleSystem> Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		public void Play(bool withChildren = true) { foreach (var p in Targets(withChildren)) p.playing = true; }
		public void Pause(bool withChildren = true) { foreach (var p in Targets(withChildren)) p.playing = false; }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		/// <summary>Whether new particles are emitted.</summary>
		public bool emit = true;
	}
}
