// Builders for the boot scene's PersistentData and the game's saved data.
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	/// <summary>PersistentData with its Flurry, as the scene holds it (Unity gives its serialised purchase history a
	/// default instance), then woken.</summary>
	public static PersistentData Data()
	{
		var go = new GameObject("PersistentData");
		go.SetActive(false);
		var data = go.AddComponent<PersistentData>();
		go.AddComponent<Flurry>();
		data.purchases = new PurchaseHistory();
		go.SetActive(true);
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
}
