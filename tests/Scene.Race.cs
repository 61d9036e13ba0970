// The race scene as a track's scene would hold it, built from the game's classes with blank placeholders:
// PersistentData with its models and materials, a flat ground tagged Track, a closed path of PathNodes made by
// Path.AddNewPathNode ("Node 1" is the finish, at the starting line), apexes at the corners, the trackers, Rubberbanding,
// PauseController, and the vehicle controller, camera and audio listener prefabs handed to the StartingLine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public static partial class Scene
{
	/// <summary>The path's nodes (x, z) in driving order, from the finish at the starting line (0, 0) up the start
	/// straight (+z), round and down at x -40; the grid lies behind the line.</summary>
	public static readonly Vector3[] TrackNodes = new[] {
		(0, 0), (0, 20), (-5, 32), (-20, 38), (-35, 32), (-40, 20), (-40, -5), (-40, -30),
		(-40, -50), (-35, -62), (-20, -68), (-5, -62), (0, -50), (0, -25) }
		.Select(p => new Vector3(p.Item1, 0f, p.Item2)).ToArray();

	/// <summary>
	/// A fresh world holding a race scene, awake: the StartingLine has put the ten racers (one in adventure) on the
	/// grid; the countdown, the audio listener and the trackers start with the first frame. Player i is human for
	/// i &lt; humans; setup may change the players' data before the StartingLine wakes. Returns the StartingLine; the
	/// other parts are found with Find/FindMany.
	/// </summary>
	public static StartingLine Race(VehicleMode mode = VehicleMode.Land, int humans = 1, Mode gameMode = Mode.QuickPlay, Action<PersistentData> setup = null)
	{
		var data = RaceData(mode, humans, gameMode);
		setup?.Invoke(data);

		var ground = Add<BoxCollider>("Ground");
		ground.size = new Vector3(400f, 1f, 400f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.tag = "Track";
		if (mode == VehicleMode.Water)
		{
			var water = Add<Water>("Water");
			water.gameObject.layer = LayerMask.NameToLayer("Water");
			water.GetComponent<MeshFilter>().sharedMesh = RaceBox(new Vector3(400f, 0f, 400f));
			var surface = water.gameObject.AddComponent<MeshCollider>();
			surface.sharedMesh = water.GetComponent<MeshFilter>().sharedMesh;
			surface.isTrigger = true;
		}

		var path = Add<Path>("Path");
		foreach (var node in TrackNodes) path.AddNewPathNode(node);
		GameObject.Find("Node 1").GetComponent<PathNode>().isFinish = true;
		foreach (int corner in new[] { 3, 10 })
		{
			var apex = Add<BoxCollider>("Apex " + corner);
			apex.isTrigger = true;
			apex.size = new Vector3(20f, 4f, 20f);
			apex.transform.position = TrackNodes[corner];
			apex.transform.rotation = Quaternion.LookRotation(TrackNodes[corner + 1] - TrackNodes[corner - 1]);
			apex.gameObject.AddComponent<Apex>();
		}

		Object("Trackers", typeof(PositionTracker), typeof(AdventureTracker), typeof(Rubberbanding)).GetComponent<AdventureTracker>().timeout = 90f;
		Add<PauseController>("Pause Controller");

		var lineObject = new GameObject("Starting Line");
		lineObject.SetActive(false);
		lineObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		lineObject.AddComponent<AudioSource>();
		var line = lineObject.AddComponent<StartingLine>();
		line.playerSeparation = 3f;
		line.vehicleControllerPrefab = VehiclePrefab(mode);
		line.vehicleCameraPrefab = RacePrefab<VehicleCameraController>("Vehicle Camera", typeof(Camera), typeof(CharacterController));
		line.vehicleCameraPrefab.GetComponent<CharacterController>().height = 0.2f;
		var listener = RacePrefab<MultiPlayerAudioListener>("Audio Listener");
		listener.customAudioSource = RacePrefab<HKAudioSource>("Custom Audio Source").gameObject;
		line.audioListener = listener.gameObject;
		line.trackMusic = RaceClip("Music"); line.countDownBeep1 = RaceClip("Beep 1"); line.countDownBeep2 = RaceClip("Beep 2");
		line.loseMusic = RaceClip("Lose"); line.winMusic = RaceClip("Win");
		// The game's static holds the process's one PersistentData; each test makes a new one.
		typeof(StartingLine).GetField("pd", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, data);
		lineObject.SetActive(true);
		return line;
	}

	/// <summary>
	/// The race HUD under a UI root, woken as the scene loads it: the minimap (a 256 x 128 map sprite on an atlas, the
	/// map guide over the track, 200 m by 100 m), one PlayerHUD per human (an AdventureHUD in adventure) and the
	/// gamepad's top-down view with its view button, with PersistentData's head sprites. Call after Race(), before the
	/// first frame.
	/// </summary>
	public static HUD RaceHud()
	{
		var atlas = Add<UIAtlas>("Atlas");
		atlas.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored")) { mainTexture = new Texture2D(256, 128) };
		atlas.spriteList.Add(new UIAtlas.Sprite { name = "Map", outer = new Rect(0f, 0f, 256f, 128f) });
		Func<string, UISprite> sprite = name => { var s = RacePrefab<UISprite>(name); s.atlas = atlas; s.spriteName = name; return s; };
		PersistentData.Sing.headImages = EnumUtil.Values<Character>().Select(c => sprite("Head " + c)).ToList();
		var guide = Add<MapGuide>("Map Guide");
		guide.map = sprite("Map");
		guide.transform.position = new Vector3(-20f, 0f, -15f);
		guide.transform.localScale = new Vector3(200f, 1f, 200f);
		var map = RacePrefab<StaticMapView>("Map View");
		map.mapPrefab = guide.map;
		map.mapGuide = guide;

		var hudObject = new GameObject("HUD");
		hudObject.SetActive(false);
		hudObject.transform.parent = Add<UIRoot>("UI Root").transform;
		var hud = hudObject.AddComponent<HUD>();
		hud.playerHudPrefab = RacePanel<PlayerHUD>("Player HUD");
		hud.playerHudPrefab.finalLapTune = RaceClip("Final Lap");
		hud.adventureHudPrefab = RacePanel<AdventureHUD>("Adventure HUD");
		hud.gamepad1HudPrefab = RacePanel<GamepadHUD>("Gamepad HUD");
		var view = RaceChild(hud.gamepad1HudPrefab.gameObject, "View Button", typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
		view.target = hud.gamepad1HudPrefab.gameObject;
		view.functionName = "SwitchCameraFocus";
		hud.mapView = map;
		hud.mapAnchor = Add<UIAnchor>("Map Anchor", hudObject.transform);
		hud.hudCamera = Add<Camera>("HUD Camera", hudObject.transform);
		hudObject.SetActive(true);
		return hud;
	}

	/// <summary>A HUD panel prefab: a child widget (label, sprite, anchor, panel) or camera for each such field, and its
	/// own sound, kept out of the race's audio (Overlay).</summary>
	static T RacePanel<T>(string name) where T : Component
	{
		var panel = RacePrefab<T>(name, typeof(AudioSource), typeof(VolumeController));
		panel.GetComponent<VolumeController>().volumeType = VolumeType.Overlay;
		foreach (var field in typeof(T).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(UIFont)))
			field.SetValue(panel, RaceChild(panel.gameObject, field.Name, field.FieldType).GetComponent(field.FieldType));
		return panel;
	}

	/// <summary>Runs the countdown and two seconds of racing, then ends the race for every human as the game does at
	/// the line (in adventure, with the collect mission's last pickup), and runs frames until the results show.</summary>
	public static void FinishRace()
	{
		var tracker = Find<PositionTracker>();
		var adventure = tracker.GetComponent<AdventureTracker>();
		Frames(150);
		if (adventure.enabled)
		{
			adventure.collectTarget = adventure.itemsCollected + 1;
			adventure.OnCollectablePickup();
		}
		else PersistentData.Sing.HumanPlayers.ForEach(p => tracker.FinishRaceForPlayer(p.id, true));
		Until(() => PersistentData.Sing.IngameMenu != IngameMenus.Game, 200);
	}

	static PersistentData RaceData(VehicleMode mode, int humans, Mode gameMode)
	{
		Fresh();
		UnityEngine.Random.seed = 7;
		var data = Object("PersistentData", typeof(Flurry), typeof(PersistentData)).GetComponent<PersistentData>();
		Frames(1);
		data.Mode = gameMode;
		data.VehicleMode = mode;
		data.Menu = Menus.Game;
		data.IngameMenu = IngameMenus.Game;
		bool adventure = gameMode == Mode.Adventure;
		data.selectedTracks = new List<Track> { new Track { name = adventure ? "Adventure 01" : "Track 01", trackNumber = 1, mode = mode,
			missionType = adventure ? MissionType.Collect : MissionType.None } };
		for (int i = 0; i < data.players.Count; i++) data.players[i].type = i < humans ? PlayerType.Human : PlayerType.AI;

		int designs = Enum.GetValues(typeof(VehicleDesign)).Length;
		data.vehicleModels = new GameObject[designs * 3].ToList();
		foreach (VehicleDesign design in Enum.GetValues(typeof(VehicleDesign)))
			data.vehicleModels[(int)mode * designs + (int)design] = VehicleModel(mode, design.ToString());
		data.avatarModels = EnumUtil.Values<Character>().Select(c => RaceModel("Avatar " + c, typeof(Animator))).ToList();
		data.vehicleMaterials = Enumerable.Range(0, 3 * designs * Prefs.VEHICLE_MAT_COUNT).Select(i => new Material(Shader.Find("Diffuse")) { name = "Vehicle " + i }).ToList();
		data.avatarMaterials = Enumerable.Range(0, data.avatarModels.Count * Prefs.COSTUMES_PER_CHARACTER).Select(i => new Material(Shader.Find("Diffuse")) { name = "Avatar " + i }).ToList();
		return data;
	}

	/// <summary>A body with the mode's name in it ("Boat" for water), a seat for the avatar, and its wheels or propeller.</summary>
	static GameObject VehicleModel(VehicleMode mode, string design)
	{
		var model = RaceModel(new[] { "Car ", "Boat ", "Plane " }[(int)mode] + design);
		RaceChild(model, "Seat", typeof(AvatarEntryPoint));
		var parts = mode == VehicleMode.Land ? new[] { typeof(WheelScript), typeof(WheelScript) } : new[] { mode == VehicleMode.Water ? typeof(BoatPropeller) : typeof(Propeller) };
		for (int i = 0; i < parts.Length; i++)
		{
			var part = RaceChild(model, parts[i].Name + " " + i, typeof(MeshFilter), typeof(MeshRenderer), parts[i]);
			part.GetComponent<MeshFilter>().sharedMesh = RaceBox(Vector3.one * 0.5f);
			if (part.GetComponent<WheelScript>() is WheelScript wheel) { wheel.maxAngle = 30f; wheel.wheelType = (WheelScript.WheelType)i; }
		}
		return model;
	}

	/// <summary>The vehicle controller prefab of a mode: body, player and AI controllers (both off until the countdown
	/// ends), two audio sources (engine, effects), the mesh holder, particles, the treacle clocks and the powerups.</summary>
	static Vehicle VehiclePrefab(VehicleMode mode)
	{
		var types = new[] { typeof(LandVehicleController), typeof(WaterVehicleController), typeof(AirVehicleController) };
		var ais = new[] { typeof(AILandPathfinding), typeof(AILandPathfinding), typeof(AIAirPathfinding) };
		var meshes = new[] { typeof(LandVehicleMesh), typeof(WaterVehicleMesh), typeof(AirVehicleMesh) };
		var root = RaceAsset("Vehicle", typeof(CharacterController), types[(int)mode], typeof(PlayerController), ais[(int)mode], typeof(AudioSource), typeof(AudioSource));
		root.tag = "Player";
		root.layer = LayerMask.NameToLayer("Vehicle");
		root.GetComponent<CharacterController>().height = 1f;
		var vehicle = root.GetComponent<Vehicle>();
		vehicle.maxSpeed = 60f; vehicle.maxTurnSpeed = 50f; vehicle.maxDriftSpeed = 40f; vehicle.maxReverseSpeed = 15f;
		vehicle.acceleration = 30f; vehicle.decceleration = 20f; vehicle.breakSpeed = 30f;
		vehicle.maxTurningAngle = 120f; vehicle.driftMaxTurnAngle = 140f; vehicle.driftMinTurnAngle = 40f;
		vehicle.grip = 8f; vehicle.spinOutTime = 1f; vehicle.spinOutSpinSpeed = 720f;
		vehicle.rubberbandBonus = 3f; vehicle.rubberbandPenalty = -3f;
		vehicle.carCollider = root.GetComponent<CharacterController>();
		vehicle.vehicleEngineAudio = RaceClip("Engine");
		vehicle.vehicleMeshTransform = RaceChild(root, "Mesh", meshes[(int)mode]).transform;
		vehicle.boostParticle = RaceChild(root, "Boost", typeof(VehicleParticles), typeof(ParticleEmitter)).GetComponent<VehicleParticles>();
		vehicle.rainbowParticle = RaceChild(root, "Rainbow", typeof(VehicleParticles), typeof(ParticleEmitter)).GetComponent<VehicleParticles>();
		root.GetComponentsInChildren<VehicleParticles>(true).ForEach(p => p.particles = p.GetComponents<ParticleEmitter>());
		vehicle.clocks = RaceChild(root, "Clocks");
		vehicle.clocks.SetActive(false);
		vehicle.powerUps = Powerups();
		var player = root.GetComponent<PlayerController>();
		player.vehicle = vehicle; player.joystickDeadZone = 0.1f; player.enabled = false;
		var ai = root.GetComponent<AIPathfinding>();
		ai.vehicle = vehicle; ai.aiViewDistance = 10f; ai.maxPathOffset = 2f; ai.pathAngleThreshold = 0.05f; ai.enabled = false;
		if (ai is AILandPathfinding land) land.driftAngle = 2f;
		if (ai is AIAirPathfinding air) { air.driftAngle = 2f; air.heightOffset = 1f; }
		if (vehicle is AirVehicleController plane)
		{
			plane.liftOffSpeed = 15f; plane.pitchSpeed = 2f; plane.maxPitch = 30f; plane.turnRate = 4f; plane.straightenOutSpeed = 4f; plane.flattenOutSpeed = 2f;
			plane.vehicleMeshTransform.GetComponent<AirVehicleMesh>().vehicle = plane;
		}
		if (vehicle is WaterVehicleController boat)
		{
			boat.trail = RaceChild(root, "Trail", typeof(TrailRenderer)).GetComponent<TrailRenderer>();
			var mesh = boat.vehicleMeshTransform.GetComponent<WaterVehicleMesh>();
			mesh.vehicleController = boat; mesh.groundLayer = 1 << LayerMask.NameToLayer("Water"); mesh.rotationSpeed = 2f; mesh.particles = boat.boostParticle.transform;
		}
		if (vehicle is LandVehicleController)
		{
			var mesh = vehicle.vehicleMeshTransform.GetComponent<LandVehicleMesh>();
			mesh.vehicle = vehicle; mesh.groundLayer = 1; mesh.rotationSpeed = 5f;
		}
		return vehicle;
	}

	/// <summary>The six powerups (named as the AI and HUD know them), as prefabs.</summary>
	static GameObject[] Powerups()
	{
		var boost = RacePrefab<SpeedBoost>("Speed Boost"); boost.uses = 3;
		var pie = RacePrefab<CreamPie>("Cream Pie", typeof(Rigidbody), typeof(SphereCollider));
		pie.uses = 3; pie.throwVelocity = 20f; pie.holdOffset = 1.5f; pie.deployOffset = new Vector3(0f, 0.5f, 2f);
		pie.rigidbody.isKinematic = true; pie.rigidbody.useGravity = false; pie.collider.isTrigger = true;
		pie.particle = RaceAsset("Splat");
		var shield = RacePrefab<Shield>("Balloon Shield", typeof(SphereCollider)); shield.uses = 1; shield.holdOffset = 0f;
		shield.GetComponent<SphereCollider>().radius = 1.5f; shield.collider.isTrigger = true;
		var cones = RacePrefab<TrafficCones>("Traffic Cone", typeof(BoxCollider)); cones.uses = 3; cones.holdOffset = -1.5f; cones.groundLayer = 1;
		cones.deployOffset = new Vector3(0f, 0f, -2f);
		cones.collider.isTrigger = true;
		var treacle = RacePrefab<TreacleTime>("Treacle Time"); treacle.uses = 1; treacle.duration = 3f;
		var rainbow = RacePrefab<RainbowRide>("Rainbow Ride"); rainbow.uses = 1; rainbow.duration = 2f;
		return new Powerup[] { boost, pie, shield, cones, treacle, rainbow }.Select(p => p.gameObject).ToArray();
	}

	/// <summary>A prefab (out of the scene, so nothing wakes until it is instantiated) holding the components.</summary>
	static GameObject RaceAsset(string name, params Type[] with)
	{
		var go = EngineLoop.Prefab(new GameObject(name));
		foreach (var type in with) go.AddComponent(type);
		return go;
	}

	static T RacePrefab<T>(string name, params Type[] with) where T : Component => RaceAsset(name, with).AddComponent<T>();

	/// <summary>A prefab with a box mesh (2 x 1 x 3) and its renderer, and any other components.</summary>
	static GameObject RaceModel(string name, params Type[] with)
	{
		var go = RaceAsset(name, new[] { typeof(MeshFilter), typeof(MeshRenderer) }.Concat(with).ToArray());
		go.GetComponent<MeshFilter>().sharedMesh = RaceBox(new Vector3(2f, 1f, 3f));
		return go;
	}

	static GameObject RaceChild(GameObject parent, string name, params Type[] with)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		foreach (var type in with) go.AddComponent(type);
		return go;
	}

	static Mesh RaceBox(Vector3 size) => new Mesh { vertices = new[] { -size * 0.5f, size * 0.5f } };

	static AudioClip RaceClip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

	/// <summary>Runs the countdown out; returns player 0's car.</summary>
	public static Vehicle Started(StartingLine line)
	{
		Assert.True(Until(() => line.controllers[0].GetComponent<PlayerController>().enabled, 150));
		return line.controllers[0];
	}

	/// <summary>Steers the human round the track as a player would until an in-game menu shows, or until done.</summary>
	public static void Drive(StartingLine line, Func<bool> done = null)
	{
		for (int frame = 0, next = 1; frame < 3000 && PersistentData.Sing.IngameMenu == IngameMenus.Game && !(done?.Invoke() ?? false); frame++)
		{
			next = Steer(line.controllers[0], next);
			EngineLoop.Frame(1f / 30f);
		}
	}

	/// <summary>Steers a car as a player would: the stick towards the next node of the path; returns the node aimed at.</summary>
	public static int Steer(Vehicle car, int next)
	{
		var nodes = TrackNodes;
		Vector3 at = car.transform.position.ScaleBy(1, 0, 1), node = nodes[next % nodes.Length];
		if (Vector3.Dot(at - node, nodes[(next + 1) % nodes.Length] - node) >= 0f || (at - node).magnitude < 6f) next++;
		Vector3 to = nodes[next % nodes.Length] - at;
		float angle = Vector3.Angle(car.transform.forward, to) * Mathf.Sign(Vector3.Cross(car.transform.forward, to).y);
		Input.SetAxis("Horizontal", Mathf.Clamp(angle / 10f, -1f, 1f));
		return next;
	}
}
