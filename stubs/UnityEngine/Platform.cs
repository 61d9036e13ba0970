// Stand-in for Unity's platform services on a device: Screen, SleepTimeout, SystemInfo, Handheld, Debug (to the
// console), PlayerPrefs (a file), Resources (the game's Resources folder beside the program), TextAsset, the
// Android bridge classes (answering the display metrics from Screen) and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// The size starts at 1280 by 720 whatever the device, where Unity gives the device's own
		/// screen size.
		/// </summary>
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		/// <summary>
		/// This is always 320, where Unity gives the density the device reports.
		/// </summary>
		public static float dpi => 320f;
		/// <summary>
		/// The value is only stored; unlike Unity, it does not keep the device awake or let it
		/// sleep.
		/// </summary>
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// The change takes effect at once and fullscreen is ignored; Unity applies it when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum DeviceType { Handheld, Desktop }

	public static class SystemInfo
	{
		/// <summary>
		/// This is always Handheld, where Unity reports the kind of device the game runs on.
		/// </summary>
		public static DeviceType deviceType => DeviceType.Handheld;
	}

	public static class Handheld
	{
		/// <summary>There is no motor to run.</summary>
		public static void Vibrate() { }
	}

	public static class Debug
	{
		public static void Log(object message) => Write(LogType.Log, "", message);
		public static void LogWarning(object message) => Write(LogType.Warning, "Warning: ", message);
		public static void LogError(object message) => Write(LogType.Error, "Error: ", message);
		public static void LogException(Exception exception) => Write(LogType.Exception, "Exception: ", exception);

		static void Write(LogType type, string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			// Line breaks are folded into one console line, CRLF as " | " and LF as a space, where
			// Unity keeps them.
			Console.Out.WriteLine(prefix + text.Replace("\r\n", " | ").Replace('\n', ' '));
			Application.logCallback?.Invoke(message is Exception e ? e.GetType().Name + ": " + e.Message : text, (message as Exception)?.StackTrace ?? "", type);
		}
	}

	/// <summary>Kept in memory and written to FilePath by Save (one "type key value" line each, tab-separated).</summary>
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, object> values;

		public static string FilePath
		{
			get { return path ?? (path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")); }
			set { path = value; values = null; }
		}
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var part = line.Split('\t');
						if (part.Length != 3) continue;
						string key = Unescape(part[1]), value = Unescape(part[2]);
						if (part[0] == "i") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
						else if (part[0] == "f") values[key] = float.Parse(value, CultureInfo.InvariantCulture);
						else values[key] = value;
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetFloat(string key, float value) => Values[key] = value;
		public static void SetString(string key, string value) => Values[key] = value ?? "";
		public static bool HasKey(string key) => Values.ContainsKey(key);
		/// <summary>
		/// Unity also writes prefs when the application quits; here nothing reaches the file unless
		/// Save runs.
		/// </summary>
		public static void Save()
		{
			var text = new StringBuilder();
			foreach (var pair in Values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, text.ToString());
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
	}

	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
		public byte[] bytes { get; }
		public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
	}

	/// <summary>Assets by path under the Resources folder beside the program; only text assets have files here.</summary>
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(file), stem = Path.GetFileName(file);
			if (!Directory.Exists(dir)) return null;
			string found = Directory.GetFiles(dir, stem + ".*")
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem && textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
			return found == null ? null : new TextAsset(File.ReadAllBytes(found)) { name = stem };
		}
	}

	/// <summary>Java objects on the device, as far as the game reaches: the activity's display and its metrics.</summary>
	public class AndroidJavaObject
	{
		static readonly Dictionary<string, string> results = new Dictionary<string, string>
		{
			{ "currentActivity", "com.unity3d.player.UnityPlayerActivity" },
			{ "getWindowManager", "android.view.WindowManager" },
			{ "getDefaultDisplay", "android.view.Display" },
		};
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		readonly string className;

		/// <summary>
		/// The arguments are ignored and no Java object is made, unlike Unity.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T Get<T>(string fieldName) => fields.TryGetValue(fieldName, out var v) ? (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture) : default(T);
		/// <summary>
		/// Only getMetrics on a Display does anything, filling the metrics from Screen; Unity would
		/// invoke the Java method for any call.
		/// </summary>
		public void Call(string methodName, params object[] args)
		{
			if (className == "android.view.Display" && methodName == "getMetrics" && args.Length == 1 && args[0] is AndroidJavaObject metrics)
			{
				metrics.fields["widthPixels"] = Screen.width;
				metrics.fields["heightPixels"] = Screen.height;
				metrics.fields["xdpi"] = metrics.fields["ydpi"] = Screen.dpi;
				metrics.fields["densityDpi"] = (int)Screen.dpi;
				metrics.fields["density"] = Screen.dpi / 160f;
			}
		}
		public T Call<T>(string methodName, params object[] args) => Result<T>(methodName);
		protected static T Result<T>(string member) =>
			typeof(T) == typeof(AndroidJavaObject) && results.TryGetValue(member, out var cls) ? (T)(object)new AndroidJavaObject(cls) : default(T);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public T GetStatic<T>(string fieldName) => Result<T>(fieldName);
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	/// <summary>AddComponent adds the required components first when the object lacks them.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type required;
		public RequireComponent(Type requiredComponent) { required = requiredComponent; }
	}
}
