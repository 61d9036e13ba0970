// Stand-in for the iTween plug-in's GameObject extension methods: each starts one tween on the object (see iTween).
using UnityEngine;

public static class iTweenExtensions {
	public static void MoveTo(this GameObject go, Vector3 position, float time, float delay = 0f, EaseType easeType = EaseType.easeOutExpo) {
		iTween.Launch(go, iTween.Kind.Move, position, time, delay, easeType);
	}

	// Jumps to position now and tweens back to where the object was.
	public static void MoveFrom(this GameObject go, Vector3 position, float time) {
		Vector3 back = go.transform.localPosition;
		go.transform.localPosition = position;
		iTween.Launch(go, iTween.Kind.Move, back, time, 0f, EaseType.easeOutExpo);
	}

	public static void RotateTo(this GameObject go, Vector3 eulerAngles, float time = 1f, float delay = 0f, EaseType easeType = EaseType.easeOutExpo) {
		iTween.Launch(go, iTween.Kind.Rotate, eulerAngles, time, delay, easeType);
	}

	// amount is in whole turns per axis.
	public static void RotateBy(this GameObject go, Vector3 amount, float time, float delay = 0f, EaseType easeType = EaseType.easeOutExpo) {
		iTween.Launch(go, iTween.Kind.RotateBy, amount, time, delay, easeType);
	}

	public static void ScaleTo(this GameObject go, Vector3 scale, float time, float delay = 0f, EaseType easeType = EaseType.easeOutExpo) {
		iTween.Launch(go, iTween.Kind.Scale, scale, time, delay, easeType);
	}

	// Moves the scale a step towards scale; called every frame, it settles in about time seconds.
	public static void ScaleUpdate(this GameObject go, Vector3 scale, float time) {
		Transform t = go.transform;
		t.localScale = time > 0f ? Vector3.Lerp(t.localScale, scale, Mathf.Clamp01(Time.deltaTime / time)) : scale;
	}

	// Shakes the rotation randomly by up to amount degrees, fading out, and ends where it began.
	public static void ShakeRotation(this GameObject go, Vector3 amount, float time, float delay = 0f) {
		iTween.Launch(go, iTween.Kind.Shake, amount, time, delay, EaseType.linear);
	}

	// Springs the scale out by amount and back, ending where it began.
	public static void PunchScale(this GameObject go, Vector3 amount, float time) {
		iTween.Launch(go, iTween.Kind.Punch, amount, time, 0f, EaseType.linear);
	}

	// Colours the materials of the object's renderers (and its children's).
	public static void ColorTo(this GameObject go, Color color, float time, float delay = 0f) {
		iTween.LaunchColor(go, iTween.Kind.Color, color, time, delay);
	}

	public static void FadeTo(this GameObject go, float alpha, float time, float delay = 0f) {
		iTween.LaunchColor(go, iTween.Kind.Fade, new Color(0f, 0f, 0f, alpha), time, delay);
	}
}
