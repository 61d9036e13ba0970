// Builders for the boot scene (the first level) and the game's saved data.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	public sealed class Boot
	{
		public PersistentData data;
		public Init init;
		public LoadScreen load;
		public List<Texture> credits;
	}

	/// <summary>The boot scene's objects, as the start program builds them: fields set as the scene holds them,
	/// then woken together (as a level load does). The UI root is kept across loads by LoadScreen.</summary>
	public static Boot BootScene()
	{
		var boot = new Boot { data = Data(false) };
		var ads = Asleep("PlayHaven");
		ads.AddComponent<PlayHavenManager>();
		ads.AddComponent<PlayHavenHelper>();
		var ui = Asleep("UI Root").AddComponent<UIRoot>().transform;
		boot.load = ui.gameObject.AddComponent<LoadScreen>();
		boot.load.cam = Add<Camera>("Loading Camera", ui);
		boot.load.cam.gameObject.SetActive(false);
		boot.load.loadingLabel = Add<UILabel>("Loading", ui);
		boot.load.progressBar = Add<UISlider>("Progress", ui);
		boot.init = Add<Init>("Init", ui);
		boot.init.display = Add<UITexture>("Display", ui);
		boot.init.blackout = Add<UITexture>("Blackout", ui).gameObject;
		boot.init.openingCredits = boot.credits = new List<Texture> { new Texture2D(4, 4), new Texture2D(4, 4) };
		var sound = boot.init.gameObject.AddComponent<AudioSource>();
		sound.playOnAwake = false;
		sound.clip = AudioClip.Create("Credit sound", 44100, 1, 44100, false);
		foreach (var go in new[] { boot.data.gameObject, ads, ui.gameObject }) go.SetActive(true);
		return boot;
	}

	/// <summary>PersistentData with its Flurry, as the scene holds it (Unity gives its serialised purchase history a
	/// default instance), woken unless asked not to.</summary>
	public static PersistentData Data(bool wake = true)
	{
		var go = Asleep("PersistentData");
		var data = go.AddComponent<PersistentData>();
		go.AddComponent<Flurry>();
		data.purchases = new PurchaseHistory();
		go.SetActive(wake);
		return data;
	}

	/// <summary>The next start of the program: every object gone, preferences read again from their file.</summary>
	public static void Restart()
	{
		string file = PlayerPrefs.FilePath;
		EngineLoop.Reset();
		PlayerPrefs.FilePath = file;
	}

	/// <summary>A purchase history in SaveSystem's save format: credit, and the items bought as (list, index).</summary>
	public static string SavedHistory(uint credit, params (string list, int index)[] bought)
	{
		var lists = new[] { ("tours", 10), ("planes", 10), ("cars", 10), ("boats", 10), ("characters", 10), ("adventures", 20) };
		return "<PurchaseHistory><credit><unsignedInt>" + credit + "</unsignedInt></credit>" + string.Concat(lists.Select(l =>
			"<" + l.Item1 + "><ArrayOfBoolean>" + string.Concat(Enumerable.Range(0, l.Item2).Select(i =>
				"<boolean>" + (bought.Contains((l.Item1, i)) ? "true" : "false") + "</boolean>")) + "</ArrayOfBoolean></" + l.Item1 + ">")) + "</PurchaseHistory>";
	}

	static GameObject Asleep(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}
}
