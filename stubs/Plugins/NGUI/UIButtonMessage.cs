// Stand-in for NGUI 2.x's UIButtonMessage: on a click sends functionName to target (its own GameObject when no
// target is set; with includeChildren to the target's whole hierarchy), passing the button's GameObject.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour {
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnClick() {
		if (trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed) {
		if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send();
	}

	void Send() {
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject t = target != null ? target : gameObject;
		if (includeChildren) t.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
