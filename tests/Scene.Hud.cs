// The track pieces that the HUD's views read: a pickup box giving one powerup, the track's ground collision mesh that
// the gamepad's track view frames; and the following minimap a scene may hold instead of the HUD's static one.
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	/// <summary>A pickup box at a point that gives the car only the named powerup and stays taken.</summary>
	public static void PickupBox(Vector3 at, Vehicle car, string powerup)
	{
		var box = Add<BoxCollider>("Pickup Box");
		box.isTrigger = true;
		box.tag = "Pickup";
		box.size = new Vector3(8f, 3f, 3f);
		box.transform.position = at;
		box.gameObject.AddComponent<MeshRenderer>();
		box.gameObject.AddComponent<PowerupPickup>().respawnTime = 1000f;
		foreach (var p in car.powerUps.Select(p => p.GetComponent<Powerup>())) { p.chanceOfPickup = p.name == powerup ? 100 : 0; p.weightBasedOnPosition = 0; }
	}

	/// <summary>The track's ground collision mesh, as the gamepad looks it up: 60 m by 120 m round the path.</summary>
	public static GameObject TrackCollision()
	{
		var ground = Object("_Collision_Ground", typeof(MeshFilter), typeof(MeshRenderer));
		ground.GetComponent<MeshFilter>().sharedMesh = RaceBox(new Vector3(60f, 1f, 120f));
		ground.transform.position = new Vector3(-20f, -0.5f, -15f);
		return ground;
	}

	/// <summary>The following minimap at the origin: a map prefab (Map with a 6 x 12 drawing of the track, turned half
	/// round) and a head prefab, over the track given.</summary>
	public static MapView FollowingMap(GameObject track)
	{
		var view = Add<MapView>("Map View");
		view.track = track;
		view.avatarPrefab = RaceAsset("Head");
		view.mapPrefab = RaceAsset("Minimap", typeof(MeshFilter), typeof(MeshRenderer), typeof(Map));
		view.mapPrefab.GetComponent<MeshFilter>().sharedMesh = RaceBox(new Vector3(6f, 12f, 0f));
		view.mapPrefab.GetComponent<Map>().rotationOffset = new Vector3(0f, 0f, 180f);
		return view;
	}
}
