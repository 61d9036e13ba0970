// Stand-in for NGUI 2.x's UISlider: a 0..1 value, snapped to numberOfSteps when there are more than one, that
// calls onValueChange when the (snapped) value changes.
using UnityEngine;

public class UISlider : MonoBehaviour {
	public delegate void OnValueChange(float val);

	public OnValueChange onValueChange;
	public int numberOfSteps = 0;
	[SerializeField] float rawValue = 1f;

	public float sliderValue {
		get {
			if (numberOfSteps > 1) return (float)System.Math.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return rawValue;
		}
		set {
			float before = sliderValue;
			rawValue = Mathf.Clamp01(value);
			float after = sliderValue;
			if (before != after && onValueChange != null) onValueChange(after);
		}
	}
}
