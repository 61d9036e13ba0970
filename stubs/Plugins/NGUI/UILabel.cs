// Stand-in for NGUI 2.x's UILabel: a widget showing text in a UIFont. UpdateFont (the game's addition) swaps
// PersistentData's default fonts for the east-Asian font of the same role while the language is Korean, and back.
using UnityEngine;

public class UILabel : UIWidget {
	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;
	UIFont mDefaultFont;	// the default font this label had before an east-Asian swap

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public UIFont font { get { return mFont; } set { mFont = value; mDefaultFont = null; } }

	void Start() {
		UpdateFont();
	}

	public void UpdateFont() {
		PersistentData d = PersistentData.Sing;
		if (d == null || mFont == null) return;
		UIFont[] defaults = { d.defaultStandardFont, d.defaultStandardFont1, d.defaultStandardFont2, d.defaultHeaderFont, d.defaultFooterFont };
		UIFont[] eastAsian = { d.eastAsianStandardFont, d.eastAsianStandardFont, d.eastAsianStandardFont, d.eastAsianHeaderFont, d.eastAsianFooterFont };
		bool korean = LocalisationUtility.Language == Language.Korean;
		for (int i = 0; i < defaults.Length; i++) {
			if (korean && mFont == defaults[i] && eastAsian[i] != null) {
				mFont = eastAsian[i];
				mDefaultFont = defaults[i];
				return;
			}
			if (!korean && mFont == eastAsian[i] && defaults[i] != null) {
				mFont = mDefaultFont != null ? mDefaultFont : defaults[i];
				mDefaultFont = null;
				return;
			}
		}
	}
}
