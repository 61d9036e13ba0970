// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle), called from OnGUI in the engine loop's GUI pass:
// nothing is drawn on a screen, GUI.Drawn keeps what the last pass drew where (GUI space: origin top-left), and a
// button answers true when the mouse went down inside its rect this frame. GUILayout stacks rows down a column.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle { }

	public static class GUI
	{
		/// <summary>Not Unity's: the labels and buttons of the last GUI pass, in the order drawn.</summary>
		public static readonly List<(Rect rect, string text)> Drawn = new List<(Rect, string)>();

		public static void Label(Rect position, string text, GUIStyle style = null) => Drawn.Add((position, text));

		public static bool Button(Rect position, string text)
		{
			Drawn.Add((position, text));
			var mouse = Input.mousePosition;
			return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
		}
	}

	/// <summary>Each behaviour's OnGUI lays out from the top-left: full-width rows of one height, top-down.</summary>
	public static class GUILayout
	{
		const float RowHeight = 22f;
		internal static float top;

		static Rect Next() { top += RowHeight; return new Rect(0f, top - RowHeight, Screen.width, RowHeight); }

		public static void Label(string text, GUIStyle style = null) => GUI.Label(Next(), text, style);
		public static bool Button(string text) => GUI.Button(Next(), text);
	}
}
