// The pieces of a mission track's scene, from the game's classes with blank placeholders (a box mesh, its renderer and
// a trigger box), placed on the test track where the car drives into them: gates and collectables with the thresholds
// behind them that tell of a miss, and hidden items. Build them after Race()/IngameRace(), before the first frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	/// <summary>The mission MissionOption picks: track "Adventure NN" of the given number and type (a setup for Race).</summary>
	public static Action<PersistentData> Mission(MissionType type, int number = 1) => d => d.selectedTracks = new List<Track> {
		new Track { name = "Adventure " + number.ToString("00"), trackNumber = number, missionType = type } };

	/// <summary>The point t of the way from the path's node i to the next, side metres right of the driving direction.</summary>
	public static Vector3 OnTrack(int node, float t, float side = 0f)
	{
		Vector3 a = TrackNodes[node], b = TrackNodes[(node + 1) % TrackNodes.Length];
		return Vector3.Lerp(a, b, t) + side * Vector3.Cross(Vector3.up, b - a).normalized;
	}

	/// <summary>A piece facing the driving direction at a point of node's stretch: a box mesh, its renderer, a trigger box.</summary>
	static GameObject Piece(string name, int node, Vector3 at, Vector3 size)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = at + Vector3.up;
		go.transform.rotation = Quaternion.LookRotation(TrackNodes[(node + 1) % TrackNodes.Length] - TrackNodes[node]);
		go.AddComponent<MeshFilter>().sharedMesh = RaceBox(size);
		go.AddComponent<MeshRenderer>();
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return go;
	}

	/// <summary>A wide line across the track, 3 m past a piece, that tells the piece of a miss.</summary>
	static T Threshold<T>(int node, float t) where T : Component
	{
		var go = Piece("Threshold", node, OnTrack(node, t) + 3f * (TrackNodes[(node + 1) % TrackNodes.Length] - TrackNodes[node]).normalized, new Vector3(40f, 4f, 1f));
		go.GetComponent<MeshRenderer>().enabled = false;
		go.SetActive(true);
		return go.AddComponent<T>();
	}

	/// <summary>A gate side metres off the line, and its threshold across the track behind it.</summary>
	public static Gate Gate(int index, int node, float t, float side = 0f)
	{
		var go = Piece("Gate " + index, node, OnTrack(node, t, side), new Vector3(8f, 4f, 1f));
		var gate = go.AddComponent<Gate>();
		gate.gateIndex = index;
		var threshold = Threshold<GateThreshold>(node, t);
		threshold.gate = gate;
		go.SetActive(true);
		return gate;
	}

	/// <summary>A spinning item with its model as first child, and a threshold behind it if asked.</summary>
	public static Collectable Collectable(int node, float t, float side = 0f, bool threshold = false)
	{
		var go = Piece("Collectable", node, OnTrack(node, t, side), new Vector3(2f, 2f, 2f));
		RaceChild(go, "Model");
		var item = go.AddComponent<Collectable>();
		go.SetActive(true);
		if (threshold) Threshold<CollectableThreshold>(node, t).collectable = item;
		return item;
	}

	public static HiddenItem HiddenItem(int node, float t, float side = 0f)
	{
		var go = Piece("Hidden Item", node, OnTrack(node, t, side), new Vector3(2f, 2f, 2f));
		var item = go.AddComponent<HiddenItem>();
		go.SetActive(true);
		return item;
	}
}
