// Stand-in for Unity's Input: axes, buttons, keys, mouse and tilt are set by the caller of the stand-in (the start
// program or a test) with the Set methods; "down" and "up" compare with the state at the end of the last frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace = 8, Return = 13, Escape = 27, KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static bool mouse0, lastMouse0;

		public static void SetAxis(string name, float value) => axes[name] = value;
		public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetAcceleration(Vector3 value) => acceleration = value;
		public static void SetMouse(Vector3 position, bool button0Down) { mousePosition = position; mouse0 = button0Down; }

		/// <summary>
		/// An axis or button that was never set reads 0 or false here, where Unity throws an
		/// ArgumentException for a name not set up in its input settings.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName) && !lastButtons.Contains(buttonName);
		public static bool GetButtonUp(string buttonName) => !buttons.Contains(buttonName) && lastButtons.Contains(buttonName);
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
		/// <summary>
		/// Only button 0 is tracked, so any other button always reads false, while Unity also
		/// reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouse0 && !lastMouse0;
		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration { get; private set; }

		internal static void EndFrame()
		{
			lastButtons.Clear(); lastButtons.UnionWith(buttons);
			lastKeys.Clear(); lastKeys.UnionWith(keys);
			lastMouse0 = mouse0;
		}
		internal static void Reset()
		{
			axes.Clear(); buttons.Clear(); keys.Clear();
			mouse0 = false;
			EndFrame();
			mousePosition = acceleration = Vector3.zero;
		}
	}
}
