// Stand-in for NGUI 2.x's UIButtonColor: colours the target widget with the hover colour while hovered or selected
// and with defaultColor otherwise. lockColour (the game's addition) freezes the current colour.
using UnityEngine;

public class UIButtonColor : MonoBehaviour {
	public GameObject tweenTarget;
	public Color hover = new Color(1f, 1f, 0.5f, 1f);
	public bool lockColour;

	Color normal;
	bool ready;
	bool hovered;

	public Color defaultColor {
		get { Init(); return normal; }
		set { Init(); normal = value; }
	}

	void Init() {
		if (ready) return;
		ready = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		normal = w != null ? w.color : Color.white;
	}

	void OnEnable() {
		if (ready && !lockColour) Apply(hovered ? hover : normal);
	}

	void OnDisable() {
		if (ready && !lockColour) Apply(normal);
	}

	void OnSelect(bool isSelected) {
		OnHover(isSelected);
	}

	public void OnHover(bool isOver) {
		if (!enabled || lockColour) return;
		Init();
		hovered = isOver;
		Apply(isOver ? hover : normal);
	}

	void Apply(Color c) {
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w != null) w.color = c;
	}
}
