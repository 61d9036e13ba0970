// Stand-in for NGUI 2.x's TweenAlpha: fades the widget on its GameObject (or the first one under it) from its
// current alpha to a target alpha over a duration, then disables itself.
using UnityEngine;

public class TweenAlpha : MonoBehaviour {
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;

	float mElapsed;

	UIWidget Widget {
		get {
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w : GetComponentInChildren<UIWidget>();
		}
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
		TweenAlpha tw = go.GetComponent<TweenAlpha>();
		if (tw == null) tw = go.AddComponent<TweenAlpha>();
		UIWidget w = tw.Widget;
		tw.from = w != null ? w.alpha : alpha;
		tw.to = alpha;
		tw.duration = duration;
		tw.mElapsed = 0f;
		tw.enabled = true;
		if (duration <= 0f) tw.Sample(1f);
		return tw;
	}

	void Update() {
		mElapsed += Time.deltaTime;
		Sample(duration > 0f ? Mathf.Clamp01(mElapsed / duration) : 1f);
	}

	void Sample(float t) {
		UIWidget w = Widget;
		if (w != null) w.alpha = Mathf.Lerp(from, to, t);
		if (t >= 1f) enabled = false;
	}
}
