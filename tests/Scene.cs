// The tests' shared helper: it does the engine's part, building the objects a scene would hold from the
// game's real classes with blank placeholders, and runs frames. Split by scene into Scene.*.cs files.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static partial class Scene
{
	public static readonly List<string> Log = new List<string>();

	/// <summary>A new world: every object gone, time at zero, empty saved preferences, an empty log.</summary>
	public static void Fresh()
	{
		EngineLoop.Reset();
		PlayerPrefs.FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		Log.Clear();
		Application.RegisterLogCallback((message, stack, type) => Log.Add(type + ": " + message));
	}

	/// <summary>A new active object holding components of the given types.</summary>
	public static GameObject Object(string name, params Type[] components)
	{
		var go = new GameObject(name);
		foreach (var type in components) go.AddComponent(type);
		return go;
	}

	/// <summary>A new object with one component of type T, returned.</summary>
	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>Asserts that nothing the engine ran threw.</summary>
	public static void NoExceptions() => Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));

	/// <summary>The first live component of type T in the scene, and all of them.</summary>
	public static T Find<T>() where T : UnityEngine.Object => (T)UnityEngine.Object.FindObjectOfType(typeof(T));

	public static List<T> All<T>() => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList();

	public static void Frames(int count) { EngineLoop.Run(count); }

	public static bool Until(Func<bool> done, int maxFrames = 3000) { return EngineLoop.RunUntil(done, maxFrames); }
}
