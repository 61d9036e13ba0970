// Stand-in for NGUI 2.x's UIRoot: the top of a UI hierarchy, whose virtual screen is manualHeight pixels tall.
using UnityEngine;

public class UIRoot : MonoBehaviour {
	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight; } }
}
