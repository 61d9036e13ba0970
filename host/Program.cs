// The start: does the engine's part for the first scene. It builds the boot scene's objects from the game's classes
// with blank placeholders (as a loaded scene would hold them: fields set, then woken), runs frames until Init has
// loaded "titleScreen", and ends. What the game logs is printed by the engine stand-in's Debug.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		var scene = new List<GameObject>();
		GameObject Make(string name, Transform parent = null)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			else { go.SetActive(false); scene.Add(go); }
			return go;
		}

		// Unity gives the scene's PersistentData its serialised purchase history: a default one.
		var data = Make("PersistentData");
		data.AddComponent<PersistentData>().purchases = new PurchaseHistory();
		data.AddComponent<Flurry>();

		var ads = Make("PlayHaven");
		ads.AddComponent<PlayHavenManager>();
		ads.AddComponent<PlayHavenHelper>();

		// The UI root is kept across loads by LoadScreen, so the blackout covers the change of level.
		var ui = Make("UI Root").AddComponent<UIRoot>().transform;
		var load = ui.gameObject.AddComponent<LoadScreen>();
		load.cam = Make("Loading Camera", ui).AddComponent<Camera>();
		load.cam.gameObject.SetActive(false);
		load.loadingLabel = Make("Loading", ui).AddComponent<UILabel>();
		load.progressBar = Make("Progress", ui).AddComponent<UISlider>();

		var init = Make("Init", ui).AddComponent<Init>();
		init.display = Make("Display", ui).AddComponent<UITexture>();
		init.blackout = Make("Blackout", ui);
		init.blackout.AddComponent<UITexture>();
		init.openingCredits = new List<Texture> { new Texture2D(4, 4) { name = "Credit 1" }, new Texture2D(4, 4) { name = "Credit 2" } };
		var sound = init.gameObject.AddComponent<AudioSource>();
		sound.playOnAwake = false;
		sound.clip = AudioClip.Create("Credit sound", 44100, 1, 44100, false);

		foreach (var go in scene) go.SetActive(true);

		bool booted = EngineLoop.RunUntil(() => Application.loadedLevelName == "titleScreen" && !init.blackout.activeSelf, 1000);
		Console.WriteLine(booted ? "Booted to " + Application.loadedLevelName + " at frame " + Time.frameCount : "Did not reach titleScreen");
		return booted ? 0 : 1;
	}
}
