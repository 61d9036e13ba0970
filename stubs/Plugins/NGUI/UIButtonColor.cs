// Stand-in for NGUI 2.x's UIButtonColor: colours the target widget with the hover colour while hovered or selected
// and with defaultColor otherwise. lockColour (the game's addition) freezes the current colour.
using UnityEngine;

public class UIButtonColor : MonoBehaviour {
	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	public bool lockColour;

	Color mColor;
	bool mInit;
	bool mHovered;

	public Color defaultColor {
		get { Init(); return mColor; }
		set { Init(); mColor = value; }
	}

	void Init() {
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		mColor = w != null ? w.color : Color.white;
	}

	void OnEnable() {
		if (mInit && !lockColour) Apply(mHovered ? hover : mColor);
	}

	void OnDisable() {
		if (mInit && !lockColour) Apply(mColor);
	}

	void OnSelect(bool isSelected) {
		OnHover(isSelected);
	}

	public void OnHover(bool isOver) {
		if (!enabled || lockColour) return;
		Init();
		mHovered = isOver;
		Apply(isOver ? hover : mColor);
	}

	void Apply(Color c) {
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w != null) w.color = c;
	}
}
