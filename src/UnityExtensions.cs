using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Scene look-ups, instantiation and bounds. Find and FindMany search the whole scene, as
/// Object.FindObjectsOfType does (disabled components included); the receiver only anchors the
/// call, so a button can find the panel above it.
/// </summary>
public static class GameObjectExtensions {

	public static T Find<T>(this Component component) where T : Component {
		return (T)Object.FindObjectOfType(typeof(T));
	}

	public static T Find<T>(this GameObject gameObject) where T : Component {
		return (T)Object.FindObjectOfType(typeof(T));
	}

	public static IEnumerable<T> FindMany<T>(this Component component) where T : Component {
		return Object.FindObjectsOfType(typeof(T)).Cast<T>();
	}

	public static IEnumerable<T> FindMany<T>(this GameObject gameObject) where T : Component {
		return Object.FindObjectsOfType(typeof(T)).Cast<T>();
	}

	public static T Instantiate<T>(this T original) where T : Object {
		return (T)Object.Instantiate(original);
	}

	/// <summary>
	/// The clone keeps its local position, rotation and scale under the new parent.
	/// </summary>
	public static T InstantiateToParentLocal<T>(this T original, Transform parent) where T : Object {
		T clone = original.Instantiate();
		TransformOf(clone).AddToParentLocal(parent);
		return clone;
	}

	/// <summary>
	/// The clone keeps its world position, rotation and scale under the new parent.
	/// </summary>
	public static T InstantiateToParent<T>(this T original, Transform parent) where T : Object {
		T clone = original.Instantiate();
		TransformOf(clone).parent = parent;
		return clone;
	}

	static Transform TransformOf(Object obj) {
		GameObject gameObject = obj as GameObject;
		return gameObject != null ? gameObject.transform : ((Component)obj).transform;
	}

	/// <summary>
	/// World bounds of every renderer in the hierarchy; an object without renderers gives an
	/// empty box at its position.
	/// </summary>
	public static Bounds GetBounds(this GameObject gameObject) {
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0) {
			return new Bounds(gameObject.transform.position, Vector3.zero);
		}
		Bounds bounds = renderers[0].bounds;
		for (int i = 1; i < renderers.Length; i++) {
			bounds.Encapsulate(renderers[i].bounds);
		}
		return bounds;
	}

	/// <summary>
	/// Local bounds of every mesh in the hierarchy.
	/// </summary>
	public static Bounds GetMeshBounds(this GameObject gameObject) {
		Mesh[] meshes = gameObject.GetComponentsInChildren<MeshFilter>().Select(f => f.mesh).Where(m => m != null).ToArray();
		if (meshes.Length == 0) {
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Bounds bounds = meshes[0].bounds;
		for (int i = 1; i < meshes.Length; i++) {
			bounds.Encapsulate(meshes[i].bounds);
		}
		return bounds;
	}

	/// <summary>
	/// Runs the action after delay seconds, as a coroutine of the behaviour.
	/// </summary>
	public static void Invoke(this MonoBehaviour behaviour, Action action, float delay) {
		behaviour.StartCoroutine(InvokeAfter(action, delay));
	}

	static IEnumerator InvokeAfter(Action action, float delay) {
		yield return new WaitForSeconds(delay);
		action();
	}
}

public static class VectorExtensions {

	/// <summary>
	/// The point of the segment from a to b nearest to point.
	/// </summary>
	public static Vector3 ClosestPointOnLine(Vector3 point, Vector3 a, Vector3 b) {
		Vector3 line = b - a;
		float lengthSquared = line.sqrMagnitude;
		if (lengthSquared < float.Epsilon) {
			return a;
		}
		return a + line * Mathf.Clamp01(Vector3.Dot(point - a, line) / lengthSquared);
	}

	public static float Largest(this Vector3 v) {
		return Mathf.Max(v.x, Mathf.Max(v.y, v.z));
	}

	public static Vector3 ScaleBy(this Vector3 v, float x, float y, float z) {
		return new Vector3(v.x * x, v.y * y, v.z * z);
	}

	public static Vector3 ScaleBy(this Vector3 v, Vector3 scale) {
		return new Vector3(v.x * scale.x, v.y * scale.y, v.z * scale.z);
	}

	public static Vector3 Abs(this Vector3 v) {
		return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
	}

	/// <summary>
	/// Divides component-wise: v.x / x, v.y / y, v.z / z.
	/// </summary>
	public static Vector3 Inverse(this Vector3 v, float x, float y, float z) {
		return new Vector3(v.x / x, v.y / y, v.z / z);
	}

	public static Vector2 Inverse(this Vector2 v, Vector2 divisor) {
		return new Vector2(v.x / divisor.x, v.y / divisor.y);
	}
}
