// Stand-in for the NerdGPG Google Play Games plug-in: sign-in and cloud save slots kept in memory for the process
// (no real service; sign-in succeeds). Like the service, answers come back on a later frame: the signIn callback and
// LoadComplete (slot, whether the slot holds data), after which getKeyLoadedData(slot) gives the loaded bytes.
// Saving and loading need a signed-in user; signing out forgets the loaded data.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NerdGPG {
	static NerdGPG instance;

	readonly Dictionary<int, byte[]> cloud = new Dictionary<int, byte[]>();
	readonly Dictionary<int, byte[]> loaded = new Dictionary<int, byte[]>();
	readonly Queue<Action> pending = new Queue<Action>();
	readonly List<KeyValuePair<int, bool>> answered = new List<KeyValuePair<int, bool>>();
	NerdGPGCallbacks pump;
	bool signedIn;

	public event EventHandler<EventArgs<KeyValuePair<int, bool>>> LoadComplete;

	public static NerdGPG Instance() {
		if (instance == null) instance = new NerdGPG();
		return instance;
	}

	public bool isSignedIn() {
		return signedIn;
	}

	public void signIn(Action<bool> done) {
		Later(() => {
			signedIn = true;
			Debug.Log("NerdGPG: signed in");
			if (done != null) done(true);
		});
	}

	public void signOut() {
		signedIn = false;
		loaded.Clear();
	}

	public void saveToCloud(int slot, byte[] data) {
		if (!signedIn) {
			Debug.Log("NerdGPG: not signed in, slot " + slot + " not saved");
			return;
		}
		cloud[slot] = (byte[])data.Clone();
		loaded[slot] = cloud[slot];
	}

	public void loadFromCloud(int slot) {
		Later(() => {
			bool found = signedIn && cloud.ContainsKey(slot);
			if (found) loaded[slot] = cloud[slot];
			else loaded.Remove(slot);
			answered.Add(new KeyValuePair<int, bool>(slot, found));
		});
	}

	public byte[] getKeyLoadedData(int slot) {
		byte[] data;
		return loaded.TryGetValue(slot, out data) ? (byte[])data.Clone() : null;
	}

	void Later(Action answer) {
		if (pump == null) {
			// A new run of the engine: answers owed to the previous one are dropped with it.
			pending.Clear();
			answered.Clear();
			GameObject go = new GameObject("NerdGPG");
			UnityEngine.Object.DontDestroyOnLoad(go);
			pump = go.AddComponent<NerdGPGCallbacks>();
		}
		pending.Enqueue(answer);
	}

	internal void Answer() {
		for (int n = pending.Count; n > 0 && pending.Count > 0; n--) pending.Dequeue()();
		// Loads asked for together are answered together: every slot's data is in before the first LoadComplete.
		var done = answered.ToArray();
		answered.Clear();
		foreach (var result in done) {
			EventHandler<EventArgs<KeyValuePair<int, bool>>> handler = LoadComplete;
			if (handler != null) handler(this, new EventArgs<KeyValuePair<int, bool>>(result));
		}
	}
}

// Delivers NerdGPG's answers on the frame after they were asked for.
internal sealed class NerdGPGCallbacks : MonoBehaviour {
	void Update() {
		NerdGPG.Instance().Answer();
	}
}
