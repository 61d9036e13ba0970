// Stand-in for Unity's object model: Object (destroyed objects compare equal to null), GameObject, Component,
// Behaviour and MonoBehaviour, with messages and lifecycle methods found by name (see CoreWorld.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.objectName : objectName; }
			set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
		}

		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>Destroyed at the end of the frame (or once delay seconds have passed).</summary>
		public static void Destroy(Object obj, float t = 0f) => World.DestroyLater(obj, t);
		public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);
		public static Object Instantiate(Object original) => World.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => World.Clone(original, position, rotation);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A component or object below the root marks its root as kept here, so the whole
			// hierarchy survives level loads; Unity honours DontDestroyOnLoad only for root
			// objects (or components on them) and logs a warning for any other object.
			if (go != null) go.transform.root.gameObject.keep = true;
		}
		/// <summary>Components of active objects, enabled or not, in creation order.</summary>
		public static Object FindObjectOfType(Type type) => World.FindAll(type).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = World.FindAll(type).ToList();
			var array = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(array);
			return array;
		}
		internal Object ShallowCopy() => (Object)MemberwiseClone();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, keep, asset;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			World.objects.Add(this);
			World.Attach(this, new Transform());
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is stored as the layer here; Unity accepts only 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as a tag here, and null becomes Untagged; Unity throws for a tag
		/// that is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
		/// <summary>
		/// A plain string comparison, so an undefined tag simply gives false here, where Unity logs
		/// an error for it.
		/// </summary>
		public bool CompareTag(string tag) => tagValue == tag;
		public Collider collider => GetComponent<Collider>();
		public bool activeSelf => activeSelfValue;
		/// <summary>False for a prefab made with EngineLoop.Prefab and its children: they are not in the scene.</summary>
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				Transform t = transform;
				for (; t.parent != null; t = t.parent) if (!t.gameObject.activeSelfValue) return false;
				return t.gameObject.activeSelfValue && !t.gameObject.asset;
			}
		}
		public void SetActive(bool value)
		{
			if (value == activeSelfValue || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (was != activeInHierarchy) World.ActivationChanged(transform, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.required) == null) AddComponent(r.required);
			var c = (Component)Activator.CreateInstance(type, true);
			World.Attach(this, c);
			if (activeInHierarchy) World.Activate(c);
			return c;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => World.Subtree(transform, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

		public void SendMessage(string methodName) => Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, false);
		public void SendMessage(string methodName, SendMessageOptions options) => Messages.Send(this, methodName, null, false, options, false);
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Messages.Send(this, methodName, value, true, options, false);
		public void BroadcastMessage(string methodName) => Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, true);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => Messages.Send(this, methodName, null, false, options, true);

		/// <summary>The first active object of that name.</summary>
		public static GameObject Find(string name) => World.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject hostObject;
		internal bool awoken, started;

		public GameObject gameObject => hostObject;
		public Transform transform => destroyed ? throw new MissingReferenceException("The " + GetType().Name + " has been destroyed.") : hostObject.transform;
		public string tag { get { return hostObject.tag; } set { hostObject.tag = value; } }
		public bool CompareTag(string tag) => hostObject.CompareTag(tag);

		public Component GetComponent(Type type) => hostObject.GetComponent(type);
		public T GetComponent<T>() => hostObject.GetComponent<T>();
		public T[] GetComponents<T>() => hostObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => hostObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => hostObject.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName) => hostObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) => hostObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => hostObject.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => hostObject.BroadcastMessage(methodName, options);

		// Unity 4's shortcuts: the first component of that type on this object.
		public AudioSource audio => GetComponent<AudioSource>();
		public Collider collider => GetComponent<Collider>();
		public Camera camera => GetComponent<Camera>();
		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		/// <summary>Enabled state for the frame loop; only behaviours (and colliders) can be switched off.</summary>
		internal virtual bool IsOn => true;
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true, enableCalled;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				if (value) World.Enable(this);
				else World.Disable(this);
			}
		}
		internal override bool IsOn => enabledValue;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine, null);
		/// <summary>Starts the IEnumerator method of that name (with one argument if value is given).</summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Messages.Find(GetType(), methodName).FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1) && typeof(IEnumerator).IsAssignableFrom(x.ReturnType))
				?? Messages.Find(GetType(), methodName).FirstOrDefault(x => x.GetParameters().Length == 1 && typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
			if (m == null) { Debug.LogError("StartCoroutine: " + GetType().Name + " has no coroutine method " + methodName); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return World.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) => World.StopCoroutines(this, methodName);
		public void StopAllCoroutines() => World.StopCoroutines(this, null);
	}
}
