// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle): there is no screen to draw on, so a label
// draws nothing and a button is never pressed.
namespace UnityEngine
{
	public class GUIStyle { }

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style = null) { }
		public static bool Button(Rect position, string text) => false;
	}

	public static class GUILayout
	{
		public static void Label(string text, GUIStyle style = null) { }
		public static bool Button(string text) => false;
	}
}
