// Stand-in for NGUI 2.x's UICamera: the UI event camera, holding the selected (keyboard/controller focused) object.
// Changing the selection sends OnSelect(false) to the old object and OnSelect(true) to the new one, as NGUI does.
using UnityEngine;

public class UICamera : MonoBehaviour {
	static GameObject mSelected;

	public static GameObject selectedObject {
		get { return mSelected; }
		set {
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
