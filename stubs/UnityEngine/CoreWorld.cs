// Stand-in for the engine's scene and player loop: the objects alive, lifecycle calls in Unity's order, Destroy,
// Instantiate, coroutines, Time, Application's level loads, and EngineLoop, the plain entry that runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now, fixedNow;
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time => (float)now;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>0 until the level is loaded (0.9 while held back by allowSceneActivation), then 1.</summary>
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
	}

	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }
	/// <summary>
	/// Unity's enum has a carrier-data member between these two, which this stub lacks, so
	/// ReachableViaLocalAreaNetwork has a different integer value here.
	/// </summary>
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Warning, Log, Exception }

	/// <summary>A device (Android) in play mode. Levels have no content: loading one clears the scene.</summary>
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		/// <summary>Called for every Debug message, as well as printed (the tests watch for errors with it).</summary>
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		/// <summary>
		/// Fixed here whatever the network does; Unity reports the device's current connection,
		/// including NotReachable when offline.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Only stored: frames here run as fast as EngineLoop.Frame is called, with the deltaTime
		/// it is given, while in Unity this setting paces the frames.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>How many levels have been loaded since the start (or EngineLoop.Reset).</summary>
		public static int levelLoadCount;

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) => World.loads.Add((name, null));
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			// Any name is queued here and later loads as an empty level; Unity refuses a level
			// that is not in the build settings and logs an error.
			World.loads.Add((name, op));
			return op;
		}
	}

	/// <summary>Not Unity's: the host's side of the player loop, for the start program and the tests.</summary>
	public static class EngineLoop
	{
		/// <summary>One frame: Start, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Update, coroutines,
		/// LateUpdate, OnGUI, WaitForEndOfFrame, then pending Destroy()s and level loads.</summary>
		public static void Frame(float deltaTime)
		{
			Time.frameCount++;
			float scaled = deltaTime * Time.timeScale;
			Time.now += scaled;
			Time.deltaTime = scaled;
			double frameTime = Time.now;
			World.StartPass();
			// The fixed steps that fit in the frame all run, with no upper bound, so a single
			// deltaTime of 1 second gives 50 FixedUpdates at 0.02; Unity limits how far one frame
			// may catch up with Time.maximumDeltaTime.
			while (Time.fixedNow + Time.fixedDeltaTime <= frameTime + 1e-6)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.now = Time.fixedNow;
				Time.deltaTime = Time.fixedDeltaTime;
				World.Phase("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				World.Resume(c => c.wait is WaitForFixedUpdate);
			}
			Time.now = frameTime;
			Time.deltaTime = scaled;
			World.Phase("Update");
			World.Resume(World.Ready);
			World.Phase("LateUpdate");
			GUI.Drawn.Clear();
			// OnGUI runs once per frame here, with GUILayout.top set to 0 before each component's
			// call; Unity calls OnGUI once per GUI event, usually at least a layout and a repaint
			// pass each frame.
			World.Phase("OnGUI", () => GUILayout.top = 0f);
			World.Resume(c => c.wait is WaitForEndOfFrame);
			World.EndOfFrame();
		}

		public static void Run(int frames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < frames; i++) Frame(deltaTime);
		}

		/// <summary>Runs frames until done() is true (checked before each frame); false if maxFrames ran out first.</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Frame(deltaTime);
			}
			return done();
		}

		/// <summary>Destroys every object (kept ones and prefabs too) and resets time, level, input and screen.</summary>
		public static void Reset()
		{
			// OnDestroy may make new objects: a few rounds, then whatever is left goes without its calls.
			for (int round = 0; round < 5 && World.objects.Count > 0; round++)
				foreach (var go in World.objects.Where(g => g.transform.parent == null).ToList()) World.DestroyNow(go);
			foreach (var go in World.objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			World.objects.Clear();
			World.live.Clear();
			World.coroutines.Clear();
			World.pending.Clear();
			World.loads.Clear();
			GUI.Drawn.Clear();
			Time.now = Time.fixedNow = 0;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Application.loadedLevelName = "";
			Application.levelLoadCount = 0;
			Input.Reset();
			Physics.Reset();
			Screen.SetResolution(1280, 720, true);
			Social.Active = null;
		}

		/// <summary>Not Unity's: makes a root object a prefab (an asset): it leaves the scene (not found, not updated,
		/// no lifecycle, survives level loads), and Instantiate makes live copies of it. Returns it.</summary>
		public static GameObject Prefab(GameObject root)
		{
			bool was = root.activeInHierarchy;
			root.transform.parent = null;
			root.asset = true;
			if (was) World.ActivationChanged(root.transform, false);
			return root;
		}
	}

	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> live = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, double at)> pending = new List<(Object, double)>();
		internal static readonly List<(string level, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();

		internal static void Attach(GameObject go, Component c)
		{
			c.hostObject = go;
			go.components.Add(c);
			if (c is Transform t) go.transform = t;
			else live.Add(c);
		}

		// Lifecycle
		internal static void Activate(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Messages.Call(c, "Awake");
			}
			if (c is Behaviour b && !c.destroyed) Enable(b);
		}
		internal static void Enable(Behaviour b)
		{
			if (b.awoken && b.enabled && !b.enableCalled && b.hostObject.activeInHierarchy)
			{
				b.enableCalled = true;
				Messages.Call(b, "OnEnable");
			}
		}
		internal static void Disable(Behaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Messages.Call(b, "OnDisable");
		}
		internal static void ActivationChanged(Transform root, bool active)
		{
			foreach (var go in Subtree(root, true).ToList())
				foreach (var c in go.components.ToList())
				{
					if (c.destroyed || c is Transform) continue;
					if (active) { if (go.activeInHierarchy) Activate(c); }
					else
					{
						if (c is Behaviour b) Disable(b);
						if (c is MonoBehaviour m) StopCoroutines(m, null);
					}
				}
		}

		internal static IEnumerable<GameObject> Subtree(Transform t, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) yield break;
			yield return t.gameObject;
			foreach (var child in t.children.ToList())
				foreach (var g in Subtree(child, includeInactive)) yield return g;
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			var active = objects.Where(g => g.activeInHierarchy);
			if (type.IsAssignableFrom(typeof(GameObject))) return active.Where(type.IsInstanceOfType);
			return active.SelectMany(g => g.components).Where(type.IsInstanceOfType);
		}

		internal static void StartPass()
		{
			for (int round = 0; round < 100; round++)
			{
				bool any = false;
				foreach (var c in live.ToArray())
				{
					if (c.started || !c.awoken || c.destroyed || !c.IsOn || !c.hostObject.activeInHierarchy) continue;
					c.started = any = true;
					if (Messages.Call(c, "Start") is IEnumerator routine && c is MonoBehaviour m) StartCoroutine(m, routine, "Start");
				}
				if (!any) return;
			}
		}

		internal static void Phase(string method, Action before = null)
		{
			foreach (var c in live.ToArray())
				if (c.started && !c.destroyed && c.IsOn && c.hostObject.activeInHierarchy) { before?.Invoke(); Messages.Call(c, method); }
		}

		// Destroy
		internal static void DestroyLater(Object obj, float delay)
		{
			if ((object)obj != null && !obj.destroyed && !pending.Any(p => ReferenceEquals(p.obj, obj))) pending.Add((obj, Time.now + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) ActivationChanged(go.transform, false);
				var gos = Subtree(go.transform, true).ToList();
				foreach (var g in gos)
					foreach (var c in g.components.ToList())
						if (c.awoken && !c.destroyed) Messages.Call(c, "OnDestroy");
				go.transform.Unlink();
				foreach (var g in gos)
				{
					foreach (var c in g.components) { c.destroyed = true; live.Remove(c); }
					g.destroyed = true;
					objects.Remove(g);
				}
			}
			else if (obj is Transform) Debug.LogError("Destroy: a Transform cannot be destroyed apart from its GameObject (" + obj.name + ")");
			else if (obj is Component c)
			{
				if (c is Behaviour b) Disable(b);
				if (c is MonoBehaviour m) StopCoroutines(m, null);
				if (c.awoken) Messages.Call(c, "OnDestroy");
				c.destroyed = true;
				c.hostObject.components.Remove(c);
				live.Remove(c);
			}
			else obj.destroyed = true;
		}

		internal static void EndOfFrame()
		{
			var due = pending.Where(p => p.at <= Time.now).ToList();
			pending.RemoveAll(p => p.at <= Time.now);
			foreach (var p in due) DestroyNow(p.obj);
			foreach (var load in loads.ToList())
			{
				if (load.op != null && !load.op.allowSceneActivation) { load.op.progress = 0.9f; continue; }
				loads.Remove(load);
				foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep && !g.asset).ToList()) DestroyNow(go);
				Application.loadedLevelName = load.level;
				Application.levelLoadCount++;
				// An asynchronous load finishes at the end of the frame it was requested in
				// (unless held back), so isDone is already true by the next Update; in Unity it
				// completes only in a later frame.
				if (load.op != null) { load.op.progress = 1f; load.op.isDone = true; }
			}
			Input.EndFrame();
			coroutines.RemoveAll(c => c.done);
		}

		// Instantiate: the copy of a hierarchy, references into it pointed at the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null) throw new ArgumentException("Instantiate: original is null");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			GameObject root = CloneTree(source.transform, null, map, pairs);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			if (root.activeInHierarchy)
				foreach (var go in Subtree(root.transform, false).ToList())
					foreach (var c in go.components.ToList())
						if (!(c is Transform) && !c.destroyed && go.activeInHierarchy) Activate(c);
			return map[original];
		}

		static GameObject CloneTree(Transform from, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(from.gameObject.name) { layer = from.gameObject.layer, tag = from.gameObject.tag };
			go.activeSelfValue = from.gameObject.activeSelfValue;
			map[from.gameObject] = go;
			map[from] = go.transform;
			go.transform.CopyLocal(from, parent);
			foreach (var c in from.gameObject.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
				if (c is Collider col) ((Collider)copy).enabledValue = col.enabledValue;
				Attach(go, copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (var child in from.children) CloneTree(child, go.transform, map, pairs);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				// The engine's own components copy their state as it is; scripts get references into the copy remapped.
				bool script = t.Assembly != typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					// Every instance field of a script is copied, private and non-serialized ones
					// included, and only delegate fields keep what the new instance's constructor
					// gave them; Unity's Instantiate copies only serialized fields, so the others
					// start at their initial values in the clone.
					if (script && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					object value = f.GetValue(from);
					f.SetValue(to, script ? Remap(value, map) : value);
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
			if (value is Array array)
			{
				var a = (Array)array.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(value.GetType());
				foreach (var e in list) l.Add(Remap(e, map));
				return l;
			}
			// Any other reference, such as a Dictionary or an instance of a plain class, is shared
			// between original and clone here, whereas Unity's copy never shares such objects.
			return value;
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("StartCoroutine: " + owner.name + " is inactive or destroyed, so the coroutine does not run");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method)
		{
			foreach (var co in coroutines)
				if (ReferenceEquals(co.owner, owner) && (method == null || co.method == method)) co.done = true;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || co.done) { co.done = true; return; }
			co.wait = co.routine.Current;
			co.frame = Time.frameCount;
			if (co.wait is WaitForSeconds w) co.until = Time.now + w.seconds;
		}

		// Waits that end after Update: null (next frame), WaitForSeconds, AsyncOperation, another coroutine.
		internal static bool Ready(Coroutine co)
		{
			switch (co.wait)
			{
				case WaitForFixedUpdate _:
				case WaitForEndOfFrame _: return false;
				case Coroutine other: return other.done;
				case WaitForSeconds _: return co.frame < Time.frameCount && Time.now >= co.until - 1e-6;
				case AsyncOperation op: return co.frame < Time.frameCount && op.isDone;
				default: return co.frame < Time.frameCount;
			}
		}

		internal static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (ready(co)) Step(co);
			}
		}
	}

	/// <summary>Messages by name: the most derived declaration, public or not, also in base classes.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> plain = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out var found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				if (ms.Length > 0) { found = ms; break; }
			}
			return cache[(type, name)] = found;
		}

		/// <summary>Calls the method without arguments if the component has one; returns what it returned.</summary>
		internal static object Call(Component c, string name)
		{
			var key = (c.GetType(), name);
			if (!plain.TryGetValue(key, out var m)) plain[key] = m = Find(key.Item1, name).FirstOrDefault(x => x.GetParameters().Length == 0);
			return m == null ? null : Invoke(m, c, null);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		/// <summary>SendMessage / BroadcastMessage: scripts on active objects, enabled or not.</summary>
		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options, bool broadcast)
		{
			bool received = false;
			var targets = broadcast ? World.Subtree(go.transform, false).ToList() : go.activeInHierarchy ? new List<GameObject> { go } : new List<GameObject>();
			foreach (var g in targets)
				foreach (var c in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (c.destroyed) continue;
					var ms = Find(c.GetType(), name);
					var m = hasValue ? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && Accepts(x.GetParameters()[0].ParameterType, value)) : null;
					m = m ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
					if (m == null) continue;
					received = true;
					Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
				}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage: nothing on " + go.name + " receives " + name);
		}

		static bool Accepts(Type type, object value) => value == null ? !type.IsValueType : type.IsInstanceOfType(value);
	}
}
