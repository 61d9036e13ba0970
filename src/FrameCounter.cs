/*
 * Shows frames per second as an on-screen label, taken from the last frame's duration, also in the
 * editor.
 */
using UnityEngine;

/// <summary>
/// Framecounter.
/// </summary>
[ExecuteInEditMode]
public class FrameCounter : MonoBehaviour {
	public GUIStyle style;

	float frameTime;

	public void Update() {
		frameTime = Time.deltaTime;
	}

	public void OnGUI() {
		GUI.Label(new Rect(500, 0, 300, 300), "FPS: " + 1 / frameTime, style);
	}
}
