// Stand-in for the iTween plug-in: each tween is an iTween component on the tweened object that reaches its end
// value after delay + time along an ease curve (positions, rotations and scales are local). Stop removes an
// object's tweens, Pause/Resume freeze and continue them. A tween that starts replaces a running one of its kind.
using UnityEngine;

/// <summary>
/// Only five of iTween's ease types are here, declared at top level; the real plug-in nests
/// EaseType inside the iTween class and offers many more curves, such as spring, bounce and
/// elastic.
/// </summary>
public enum EaseType { linear, easeInCubic, easeOutCubic, easeInOutCubic, easeOutExpo }

public class iTween : MonoBehaviour {
	internal enum Kind { Move, Rotate, RotateBy, Scale, Color, Fade, Shake, Punch }

	Kind kind;
	EaseType ease;
	float time, delay, elapsed;
	bool started, paused, stopped;
	Vector3 from, to;
	Color colorTo;
	Renderer[] renderers;
	Color[] colorsFrom;

	internal static iTween Launch(GameObject go, Kind kind, Vector3 to, float time, float delay, EaseType ease) {
		iTween tw = go.AddComponent<iTween>();
		tw.kind = kind;
		tw.to = to;
		tw.time = time;
		tw.delay = delay;
		tw.ease = ease;
		if (delay <= 0f) tw.Begin();
		return tw;
	}

	internal static iTween LaunchColor(GameObject go, Kind kind, Color to, float time, float delay) {
		iTween tw = go.AddComponent<iTween>();
		tw.kind = kind;
		tw.colorTo = to;
		tw.time = time;
		tw.delay = delay;
		tw.ease = EaseType.easeOutExpo;
		if (delay <= 0f) tw.Begin();
		return tw;
	}

	public static void Stop(GameObject target) {
		foreach (iTween tw in target.GetComponents<iTween>()) {
			tw.stopped = true;
			Destroy(tw);
		}
	}

	public static void Pause(GameObject target) {
		foreach (iTween tw in target.GetComponents<iTween>()) tw.paused = true;
	}

	public static void Resume(GameObject target) {
		foreach (iTween tw in target.GetComponents<iTween>()) tw.paused = false;
	}

	void Begin() {
		started = true;
		foreach (iTween other in GetComponents<iTween>()) {
			if (other != this && other.started && !other.stopped && other.kind == kind) {
				other.stopped = true;
				Destroy(other);
			}
		}
		Transform t = transform;
		switch (kind) {
			case Kind.Move: from = t.localPosition; break;
			case Kind.Scale: case Kind.Punch: from = t.localScale; break;
			case Kind.Rotate: case Kind.Shake: from = t.localEulerAngles; break;
			case Kind.RotateBy: from = t.localEulerAngles; to = from + to * 360f; break;
			case Kind.Color: case Kind.Fade:
				renderers = GetComponentsInChildren<Renderer>();
				colorsFrom = new Color[renderers.Length];
				for (int i = 0; i < renderers.Length; i++) {
					Material m = renderers[i].material;
					colorsFrom[i] = m != null ? m.color : Color.white;
				}
				break;
		}
		if (time <= 0f) Finish();
	}

	void Update() {
		if (stopped || paused) return;
		if (!started) {
			delay -= Time.deltaTime;
			if (delay > 0f) return;
			Begin();
			if (stopped) return;
		}
		elapsed += Time.deltaTime;
		if (elapsed >= time) Finish();
		else Apply(elapsed / time);
	}

	void Finish() {
		Apply(1f);
		stopped = true;
		Destroy(this);
	}

	void Apply(float t) {
		Transform tr = transform;
		float e = Ease(ease, t);
		switch (kind) {
			case Kind.Move: tr.localPosition = from + (to - from) * e; break;
			case Kind.Scale: tr.localScale = from + (to - from) * e; break;
			case Kind.RotateBy: tr.localEulerAngles = from + (to - from) * e; break;
			case Kind.Rotate:
				tr.localEulerAngles = new Vector3(from.x + DeltaAngle(from.x, to.x) * e,
					from.y + DeltaAngle(from.y, to.y) * e, from.z + DeltaAngle(from.z, to.z) * e);
				break;
			case Kind.Shake:
				float s = 1f - t;
				tr.localEulerAngles = from + new Vector3(to.x * Shake() * s, to.y * Shake() * s, to.z * Shake() * s);
				break;
			case Kind.Punch:
				tr.localScale = from + to * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
				break;
			case Kind.Color: case Kind.Fade:
				for (int i = 0; i < renderers.Length; i++) {
					Material m = renderers[i] != null ? renderers[i].material : null;
					if (m == null) continue;
					Color c = colorsFrom[i];
					Color target = kind == Kind.Color ? colorTo : new Color(c.r, c.g, c.b, colorTo.a);
					m.color = Color.Lerp(c, target, e);
				}
				break;
		}
	}

	static float Shake() {
		return Random.value * 2f - 1f;
	}

	static float DeltaAngle(float a, float b) {
		return ((b - a) % 360f + 540f) % 360f - 180f;
	}

	static float Ease(EaseType type, float t) {
		switch (type) {
			case EaseType.linear: return t;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: t = 1f - t; return 1f - t * t * t;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
			default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}
}
