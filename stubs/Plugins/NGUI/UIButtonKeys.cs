// Stand-in for NGUI 2.x's UIButtonKeys: keyboard/controller navigation; an arrow key (OnKey) moves
// UICamera.selectedObject to the neighbour set for that direction, a click to selectOnClick.
using UnityEngine;

public class UIButtonKeys : MonoBehaviour {
	public UIButtonKeys selectOnClick;
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;
	public UIButtonKeys selectOnLeft;
	public UIButtonKeys selectOnRight;

	void OnClick() {
		if (enabled && selectOnClick != null) UICamera.selectedObject = selectOnClick.gameObject;
	}

	void OnKey(KeyCode key) {
		if (!enabled || !gameObject.activeInHierarchy) return;
		UIButtonKeys next = null;
		switch (key) {
			case KeyCode.UpArrow: next = selectOnUp; break;
			case KeyCode.DownArrow: next = selectOnDown; break;
			case KeyCode.LeftArrow: next = selectOnLeft; break;
			case KeyCode.RightArrow: next = selectOnRight; break;
		}
		if (next != null) UICamera.selectedObject = next.gameObject;
	}
}
