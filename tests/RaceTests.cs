/*
 * Each test builds a race through the Scene helper, optionally edits the players first through a
 * setup callback, then steps frames and asserts on the vehicles, cameras, PositionTracker,
 * PersistentData.Sing and audio. Human driving comes from faked Input axes and buttons, and extra
 * trigger boxes are placed with Zone. Id, OffPath and Use are shared helpers: Id reads a racer's
 * player id, OffPath measures how far a point strays from the track, and Use hands a car one named
 * powerup and fires it. Most tests end with Scene.NoExceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RaceTests
{
	/// <summary>
	/// The id read here is the index the tests use into line.controllers, line.cams, data.players
	/// and tracker.laps; the starting-grid test asserts that controllers[i] carries id i.
	/// </summary>
	static int Id(Vehicle car) => car.GetComponent<Player>().id;

	/// <summary>How far a point is from the path's polyline, on the ground.</summary>
	static float OffPath(Vector3 p)
	{
		// Only the point is flattened with ScaleBy(1, 0, 1); the node positions are used as they
		// are.
		var n = Scene.TrackNodes;
		// Each node i is paired with node i + 1, and the modulo pairs the last node with node 0,
		// so the path is treated as a closed loop. With four nodes, i = 3 pairs node 3 with node
		// 0. The smallest distance over all pairs wins. An empty node array gives an empty range,
		// and Min then throws.
		return Enumerable.Range(0, n.Length).Min(i => (VectorExtensions.ClosestPointOnLine(p.ScaleBy(1, 0, 1), n[i], n[(i + 1) % n.Length]) - p.ScaleBy(1, 0, 1)).magnitude);
	}

	/// <summary>
	/// The outer index is the number of humans, so entry 0 is never read. Rects are in pixels of a
	/// 1280x720 screen with a bottom-left origin, so y = 360 is the top half. With two humans,
	/// player 0 gets the top half and player 1 the bottom half. With three, players 0 and 1 split
	/// the top half and player 2 gets the full-width bottom.
	/// </summary>
	static readonly Rect[][] Splits = {
		null,
		new[] { new Rect(0, 0, 1280, 720) },
		new[] { new Rect(0, 360, 1280, 360), new Rect(0, 0, 1280, 360) },
		new[] { new Rect(0, 360, 640, 360), new Rect(640, 360, 640, 360), new Rect(0, 0, 1280, 360) },
		new[] { new Rect(0, 360, 640, 360), new Rect(640, 360, 640, 360), new Rect(0, 0, 640, 360), new Rect(640, 0, 640, 360) } };

	[Theory, InlineData(1), InlineData(2), InlineData(3), InlineData(4)]
	public void TheStartingLinePutsTheRacersOnTheGridAndHandsOverAfterTheCountdown(int humans)
	{
		// Every position is set to 5 so all ten places tie, which forces the grid's tie-break.
		// Player 0's Super design, material 2 and avatar material 1 are what the name and material
		// asserts further down check.
		var line = Scene.Race(humans: humans, setup: d =>
		{
			d.players.ForEach(p => p.position = 5);
			d.players[0].playerVehicles[VehicleMode.Land] = VehicleDesign.Super;
			d.players[0].vehicleMaterials[VehicleMode.Land][VehicleDesign.Super] = 2;
			d.players[0].avatarMaterials[d.players[0].playerCharacter] = 1;
		});
		var data = PersistentData.Sing;
		// Equal places: humans first, then by id downwards; the first of that order is last, at the back of the grid.
		var order = Enumerable.Range(0, 10).OrderBy(i => i < humans ? 0 : 1).ThenByDescending(i => i).ToList();
		// Grid slot k holds place 10 - k at z = -3(10 - k). With two humans the order is 1, 0, 9,
		// 8 … 2. Player 1 gets place 10 at z = -30, player 0 gets place 9 at z = -27, and player 2
		// gets place 1 at z = -3.
		for (int k = 0; k < 10; k++)
		{
			Assert.Equal(order[k], Id(line.controllers[order[k]]));
			Assert.Equal(10 - k, data.players[order[k]].position);
			Assert.Equal(-3.0 * (10 - k), line.controllers[order[k]].transform.position.z, 3);
		}
		var body = line.controllers[0].vehicleMeshTransform.GetChild(0);
		var character = data.players[0].playerCharacter;
		var avatar = body.GetComponentInChildren<AvatarEntryPoint>().transform.GetChild(0);
		Assert.Equal(("Car Super(Clone)", "Vehicle 29"), (body.name, body.renderer.sharedMaterial.name));
		Assert.Equal(("Avatar " + character + "(Clone)", "Avatar " + ((int)character * 3 + 1)), (avatar.name, avatar.renderer.sharedMaterial.name));
		// All ten racers must get differently named body meshes.
		Assert.Equal(10, line.controllers.Select(v => v.vehicleMeshTransform.GetChild(0).name).Distinct().Count());
		// Only human ids get a camera, and it must follow that human's controller inside that
		// human's split-screen rect. The slots for AI ids stay null.
		for (int id = 0; id < 10; id++)
			if (id < humans) Assert.Equal((line.controllers[id], Splits[humans][id]), (line.cams[id].vehicle, line.cams[id].camera.pixelRect));
			else Assert.Null(line.cams[id]);

		// After 80 frames neither PlayerController nor AIPathfinding may be enabled on any racer.
		// After 130 frames, humans must run exactly PlayerController and AI exactly AIPathfinding.
		Scene.Frames(80);
		Assert.All(line.controllers, v => Assert.False(v.GetComponent<PlayerController>().enabled || v.GetComponent<AIPathfinding>().enabled));
		Scene.Frames(50);
		Assert.All(line.controllers, v => Assert.Equal((Id(v) < humans, Id(v) >= humans), (v.GetComponent<PlayerController>().enabled, v.GetComponent<AIPathfinding>().enabled)));
		// Track music plays on channel 0 of the line's HKAudioController. Each vehicle must have
		// no AudioSource left and play its engine clip on channel 0 of its own HKAudioController.
		var music = line.GetComponent<HKAudioController>();
		Assert.True(music.GetAudioClip(0) == line.trackMusic && music.IsAudioPlaying(0));
		Assert.All(line.controllers, v => Assert.True(v.GetComponents<AudioSource>().Length == 0
			&& v.GetComponent<HKAudioController>().GetAudioClip(0) == v.vehicleEngineAudio && v.GetComponent<HKAudioController>().IsAudioPlaying(0)));
		Scene.NoExceptions();
	}

	/// <summary>A camera whose target comes after it starts, with its vehicle or with none, follows it from behind.</summary>
	[Theory, InlineData(true), InlineData(false)]
	public void TheCameraFollowsATargetGivenAfterItStarts(bool vehicle)
	{
		var cam = Scene.Race().cams[0];
		var target = cam.target;
		// The target is cleared for one frame, and with vehicle false the vehicle too, before the
		// target is restored. After 60 frames the camera must sit 10 units behind the target along
		// its forward axis, to one decimal place.
		cam.target = null;
		if (!vehicle) cam.vehicle = null;
		Scene.Frames(1);
		cam.target = target;
		Scene.Frames(60);
		Assert.Equal(-10f, Vector3.Dot(cam.transform.position - target.position, target.forward), 1);
		Scene.NoExceptions();
	}

	[Fact]
	public void ALandCarDrivesSteersBrakesAndReversesFromTheStickAndButtons()
	{
		var line = Scene.Race();
		var reverse = Scene.Add<Reverse>("Reverse Button");
		// Scene.Started returns the human's car. The reverse button already exists at that point.
		var car = Scene.Started(line);
		var cam = line.cams[0].transform;
		var wheels = car.GetComponentsInChildren<WheelScript>();
		Scene.Frames(30);
		Assert.True(car.GetForwardVelocity() > 10f && car.transform.position.z > 0f && car.GetCharacterController().isGrounded);
		var engine = Scene.All<HKAudioSource>().First(s => s.originalAudioSourceTransform == car.transform && s.audio.clip == car.vehicleEngineAudio).audio;
		// Engine pitch must be within 0.05 of twice the forward velocity over 60 × 0.44703925
		// (about 26.82). At a velocity of 13.41 that ratio is 0.5, so the pitch should be about
		// 1.0.
		Assert.InRange(engine.pitch - car.GetForwardVelocity() / (60 * 0.44703925f) * 2, 0.95f, 1.05f);
		var roll = wheels[1].transform.localRotation;
		Scene.Frames(1);
		// In one frame the rear wheel must roll about its local x axis by the distance travelled
		// divided by 0.25, in radians. A distance of 0.5 gives 2 rad, about 114.6°.
		Assert.InRange(Vector3.Angle(roll * Quaternion.AngleAxis(car.DistanceTraveledLastFrame() / 0.25f * Mathf.Rad2Deg, Vector3.right) * Vector3.forward, wheels[1].transform.localRotation * Vector3.forward), 0f, 1f);
		Assert.True(Vector3.Dot(cam.position - car.transform.position, car.transform.forward) < 0f);
		Input.SetAxis("Horizontal", 1f);
		Scene.Frames(10);
		float yaw = car.transform.eulerAngles.y;
		Assert.InRange(yaw, 20f, 60f);
		// The right axis is checked because rolling about x leaves it unchanged. Rotating (1, 0,
		// 0) by a yaw θ gives z = -sin θ, so -0.5 means the front wheel steers 30° right while the
		// rear wheel stays straight.
		Assert.Equal(-0.5, (wheels[0].transform.localRotation * Vector3.right).z, 2);
		Assert.Equal(0.0, (wheels[1].transform.localRotation * Vector3.right).z, 2);
		Input.SetAxis("Horizontal", 0f);
		Input.SetButton("Brake", true);
		// The brake must bring forward velocity to exactly zero within 90 frames.
		Assert.True(Scene.Until(() => car.GetForwardVelocity() == 0f, 90));
		Input.SetButton("Brake", false);
		// Reversing with half right stick must reach below -5 forward velocity. The yaw must fall
		// by more than 2°, and the camera must end up on the car's forward side.
		reverse.SendMessage("OnPress", true);
		Input.SetAxis("Horizontal", 0.5f);
		Scene.Frames(40);
		Assert.True(car.GetForwardVelocity() < -5f);
		Assert.True(Mathf.DeltaAngle(yaw, car.transform.eulerAngles.y) < -2f);
		Assert.True(Vector3.Dot(cam.position - car.transform.position, car.transform.forward) > 0f);
		Scene.NoExceptions();
	}

	[Fact]
	public void ABoatDrivesOnTheWaterLeaningIntoItsTurns()
	{
		var line = Scene.Race(VehicleMode.Water);
		var boat = (WaterVehicleController)line.controllers[0];
		var body = boat.vehicleMeshTransform.GetChild(0);
		var propeller = body.GetComponentInChildren<BoatPropeller>().transform;
		Assert.StartsWith("Boat ", body.name);
		Assert.Equal(new Vector3(0f, -0.65f, -0.5f), boat.trail.transform.localPosition);
		// The body is tilted 20° before the start so the turning checks can show that its pitch is
		// brought back to within 1° while it rolls between -5° and -60° in a right turn.
		body.localRotation = Quaternion.Euler(20f, 0f, 0f);
		var start = Scene.Started(line).transform.position;
		// The boat's maximum drift speed must equal 40 × 0.44703925 to four decimals.
		Assert.Equal(40 * 0.44703925, boat.maxDriftSpeed, 4);
		var spin = propeller.localRotation;
		Input.SetAxis("Horizontal", 1f);
		Scene.Frames(30);
		Assert.True((boat.transform.position - start).magnitude > 5f && boat.GetTurningAngle() > 0f);
		Assert.Equal(boat.transform.position.y, boat.vehicleMeshTransform.position.y, 3);
		Assert.InRange(Mathf.DeltaAngle(0f, body.localEulerAngles.x), -1f, 1f);
		Assert.InRange(Mathf.DeltaAngle(0f, body.localEulerAngles.z), -60f, -5f);
		Assert.NotEqual(spin, propeller.localRotation);
		Input.SetAxis("Horizontal", -1f);
		Scene.Frames(10);
		// After ten frames of left steer, drifting is switched on. Holding full right stick for 30
		// frames must still leave the turning angle at exactly -driftMinTurnAngle.
		boat.Drift(true);
		Input.SetAxis("Horizontal", 1f);
		Scene.Frames(30);
		Assert.Equal(-boat.driftMinTurnAngle, boat.GetTurningAngle());
		Scene.NoExceptions();
	}

	[Fact]
	public void APlaneLiftsOffPitchesAndBanks()
	{
		var line = Scene.Race(VehicleMode.Air);
		var plane = (AirVehicleController)line.controllers[0];
		var propeller = plane.GetComponentInChildren<Propeller>().transform;
		float ground = Scene.Started(line).transform.position.y;
		var spin = propeller.localRotation;
		// A full negative Vertical axis must lift the plane more than 2 units within 90 frames, at
		// or above liftOffSpeed and pitched below -5°. The mesh's x angle must track the pitching
		// angle within 1°.
		Input.SetAxis("Vertical", -1f);
		Assert.True(Scene.Until(() => plane.transform.position.y > ground + 2f, 90));
		Assert.True(plane.GetForwardVelocity() >= plane.liftOffSpeed && plane.GetPitchingAngle() < -5f);
		Assert.InRange(Mathf.DeltaAngle(0f, plane.vehicleMeshTransform.eulerAngles.x) - plane.GetPitchingAngle(), -1f, 1f);
		Input.SetAxis("Vertical", 0f);
		// With pitch input released and full right stick, the pitch must relax into -5..0 while
		// the mesh banks below -5° and the plane's yaw passes 5°.
		Input.SetAxis("Horizontal", 1f);
		Scene.Frames(30);
		Assert.InRange(plane.GetPitchingAngle(), -5f, 0f);
		Assert.True(Mathf.DeltaAngle(0f, plane.vehicleMeshTransform.eulerAngles.z) < -5f && plane.transform.eulerAngles.y > 5f);
		Assert.NotEqual(spin, propeller.localRotation);
		Scene.NoExceptions();
	}

	[Fact]
	public void AIFollowThePathRoundTheLaps()
	{
		var line = Scene.Race();
		var tracker = line.Find<PositionTracker>();
		Scene.Started(line);
		// Controller 0 is the human, so only the other nine are checked.
		var ai = line.controllers.Skip(1).ToList();
		float off = 0f;
		// off keeps the worst distance from the path seen on any frame until every AI racer's lap
		// count reaches 2. That must happen within 900 frames, and off must stay within 8 units.
		Assert.True(Scene.Until(() => { off = Math.Max(off, ai.Max(v => OffPath(v.transform.position))); return ai.All(v => tracker.laps[Id(v)] == 2); }, 900));
		Assert.InRange(off, 0f, 8f);
		Assert.All(ai, v => Assert.Equal(1, v.GetNextApex()));
		Scene.NoExceptions();
	}

	[Theory, InlineData(VehicleMode.Land), InlineData(VehicleMode.Air)]
	public void AnAIRacerSteersHardAwayFromAWallCloseOnItsLeft(VehicleMode mode)
	{
		var line = Scene.Race(mode);
		var car = line.controllers[1];
		var ai = car.GetComponent<AIPathfinding>();
		// The left ray is pointed at world left and the obstacle mask is limited to the Wall
		// layer. A thin wall is then placed 1.5 units to the car's left, and the car must turn
		// past 80° within 30 frames, on land and in the air.
		ai.leftRayDirection = Vector3.left;
		ai.obstacles = 1 << LayerMask.NameToLayer("Wall");
		Zone("Wall", "Untagged", car.transform.position - 1.5f * car.transform.right, new Vector3(0.2f, 9f, 9f)).gameObject.layer = LayerMask.NameToLayer("Wall");
		Scene.Started(line);
		Assert.True(Scene.Until(() => car.GetTurningAngle() > 80f, 30));
		Scene.NoExceptions();
	}

	/// <summary>A racer the tracker leaves out (its Player off, as a ghost's) stops the places but throws nothing.</summary>
	[Fact]
	public void ARaceOfFewerThanTenTrackedRacersRuns()
	{
		var line = Scene.Race();
		// Controller 9's Player component is turned off before the start, so the race runs with
		// only nine tracked racers.
		line.controllers[9].GetComponent<Player>().enabled = false;
		Scene.Started(line);
		Scene.NoExceptions();
	}

	/// <summary>A node taken out of the path joins its neighbours, keeping their other branches and arrays.</summary>
	[Fact]
	public void DeletingAPathNodeJoinsItsNeighbours()
	{
		Scene.Race();
		// n[0] is Node 1, so n[k] is Node k + 1. n[1] is given n[4] as a second branch, in slot 1.
		var n = Enumerable.Range(1, 6).Select(i => GameObject.Find("Node " + i).GetComponent<PathNode>()).ToArray();
		n[1].AddNextNode(n[4], 1);
		n[4].AddPrevNode(n[1], 1);
		Object.DestroyImmediate(n[2].gameObject);
		// Removing n[2] moves n[3] into n[1]'s slot 0 and leaves slot 1 on n[4]. n[3]'s first
		// previous node becomes n[1].
		Assert.Equal((n[3], n[4], n[1]), (n[1].nextNode[0], n[1].nextNode[1], n[3].prevNode[0]));
		Object.DestroyImmediate(n[4].gameObject);
		// Removing n[4] hands n[1]'s slot 1 on to n[5]. n[3] keeps n[5] in slot 0 with slot 1
		// null, and n[5] lists both n[3] and n[1] as previous nodes.
		Assert.Equal(new[] { n[3], n[5] }, n[1].nextNode);
		Assert.Equal(new[] { n[5], null }, n[3].nextNode);
		Assert.Equal(new[] { n[3], n[1] }, n[5].prevNode);
	}

	/// <summary>The AI is held back while at most two apexes ahead of the last human's, else helped while at most two
	/// ahead of the first's. The humans wait at the back of the grid: player 1 last, player 0 ninth.</summary>
	[Theory, InlineData(0, 0, -3f), InlineData(5, 5, 3f), InlineData(5, -5, 0f)]
	public void RubberbandingSpeedsOrSlowsTheAIAgainstTheHumans(int lastHumanApex, int firstHumanApex, float change)
	{
		// Positions 11 and 12 sort both humans behind all the AI, and the held brake keeps them
		// there. The AI racer at apex -1 must be slowed by 3 against human apexes (0, 0), sped up
		// by 3 against (5, 5) and left unchanged against (5, -5).
		var line = Scene.Race(humans: 2, setup: d => { d.players[0].position = 11; d.players[1].position = 12; });
		Input.SetButton("Brake", true);
		Scene.Started(line);
		line.controllers[1].SetNextApex(lastHumanApex);
		line.controllers[0].SetNextApex(firstHumanApex);
		var ai = line.controllers[9];
		Scene.Frames(75);
		Assert.Equal((10, 9, -1), (PersistentData.Sing.players[1].position, PersistentData.Sing.players[0].position, ai.GetNextApex()));
		Assert.Equal(50 * 0.44703925 + change, ai.GetForwardVelocity(), 3);
	}

	[Fact]
	public void ARaceOfOneHumanAndNineAIRunsFromTheStartingLineToTheResults()
	{
		var line = Scene.Race();
		var data = PersistentData.Sing;
		var tracker = line.Find<PositionTracker>();
		var laps = new List<int>();
		var finished = new List<int>();
		// One frame passes before the handlers are attached. laps records player 0's lap count at
		// each FinishedLap, and finishedAt keeps the time of the first FinishedRace.
		Scene.Frames(1);
		tracker.FinishedLap += (s, e) => { if (e.Value.id == 0) laps.Add(tracker.laps[0]); };
		float finishedAt = 0f;
		tracker.FinishedRace += (s, e) => { if (!finished.Any()) finishedAt = Time.time; finished.Add(e.Value.id); };
		Scene.Drive(line);
		// The results menu must appear 3 to 3.1 seconds after the first finisher. The lap counts
		// 2, 3 and 4 show that the count has already risen when FinishedLap fires.
		Assert.Equal(IngameMenus.RaceResults, data.IngameMenu);
		Assert.InRange(Time.time - finishedAt, 3f, 3.1f);
		Assert.Equal(new[] { 2, 3, 4 }, laps);
		Assert.Equal(Enumerable.Range(0, 10), finished.OrderBy(i => i));
		Assert.Equal(0, finished[0]);
		Assert.Equal(Enumerable.Range(1, 10), data.players.Select(p => p.position).OrderBy(p => p));
		Assert.Equal(1, data.players[0].position);
		Assert.True(data.players.All(p => p.hasFinishedRace));
		var total = tracker.GetTotalLapTime(0).TotalSeconds;
		// Player 0's total time must be about 3 seconds less than the game time at which it
		// finished.
		Assert.InRange(total, finishedAt - 3.1, finishedAt - 2.9);
		var info = data.players[0].lapInfo["Track 01"];
		Assert.Equal((float)tracker.GetBestLapTime(0).TotalSeconds, info.bestLap);
		Assert.Equal(((float)total, (float)total), (info.bestTotalTime, info.totalTimeLastRace));
		// The best of three laps can be no more than their mean, total / 3, and the test also
		// allows it to be up to 2 seconds faster.
		Assert.InRange(info.bestLap, total / 3 - 2, total / 3);
		var music = line.GetComponent<HKAudioController>();
		Assert.True(music.GetAudioClip(0) == line.winMusic && music.IsAudioPlaying(0));
		Scene.NoExceptions();
	}

	/// <summary>Places follow progress along the path; turning back raises WrongWay; crossing the finish backwards
	/// and forwards again counts no lap.</summary>
	[Fact]
	public void PlacesFollowProgressAndABackwardCrossingCountsNoLap()
	{
		var line = Scene.Race();
		var data = PersistentData.Sing;
		var tracker = line.Find<PositionTracker>();
		var wrongWay = new List<int>();
		var laps = new List<int>();
		tracker.WrongWay += (s, e) => wrongWay.Add(e.Value.id);
		tracker.FinishedLap += (s, e) => laps.Add(e.Value.id);
		var car = Scene.Started(line);
		Scene.Frames(30);
		// After 30 frames, places 1 to 10 must follow the racers' z positions from front to back.
		var order = line.controllers.OrderByDescending(v => v.transform.position.z).ToList();
		Assert.Equal(Enumerable.Range(1, 10), order.Select(v => data.players[Id(v)].position));
		Action<Vector3> turnTo = heading =>
		{
			Input.SetAxis("Horizontal", 1f);
			// Right stick is held until the car faces within about 11.5° of the heading (a dot
			// product above 0.98), for at most 120 frames. Whether the heading was reached is not
			// asserted.
			Scene.Until(() => Vector3.Dot(car.transform.forward, heading) > 0.98f, 120);
			Input.SetAxis("Horizontal", 0f);
		};
		turnTo(-Vector3.forward);
		Assert.True(Scene.Until(() => wrongWay.Contains(0), 60));
		// Driving backwards past z = -60 must raise WrongWay for player 0 and leave it on lap 1 in
		// place 10. Turning round and passing z = 10 must still leave lap 1, with no FinishedLap
		// for player 0.
		Assert.True(Scene.Until(() => car.transform.position.z < -60f, 120));
		Assert.Equal((1, 10), (tracker.laps[0], data.players[0].position));
		turnTo(Vector3.forward);
		Assert.True(Scene.Until(() => car.transform.position.z > 10f, 150));
		Assert.Equal(1, tracker.laps[0]);
		Assert.DoesNotContain(0, laps);
		Scene.NoExceptions();
	}

	/// <summary>
	/// Zone makes a trigger box with the given tag, size and world position, and returns the
	/// collider so callers can add components or change its layer.
	/// </summary>
	static BoxCollider Zone(string name, string tag, Vector3 at, Vector3 size)
	{
		var zone = Scene.Add<BoxCollider>(name);
		zone.isTrigger = true;
		zone.tag = tag;
		zone.size = size;
		zone.transform.position = at;
		return zone;
	}

	[Theory, InlineData(1, "Speed Boost"), InlineData(10, "Traffic Cone")]
	public void APickupBoxGivesAPowerupWeightedByPlace(int place, string expected)
	{
		// For place 1 the position is set to 0, and for place 10 to 11, which is outside the 1–10
		// range.
		var line = Scene.Race(setup: d => d.players[0].position = place == 10 ? 11 : 0);
		var car = line.controllers[0];
		var box = Zone("Pickup Box", "Pickup", car.transform.position + 2f * Vector3.forward, new Vector3(2f, 2f, 2f));
		box.gameObject.AddComponent<MeshRenderer>();
		box.gameObject.AddComponent<PowerupPickup>().respawnTime = 2f;
		var powerups = car.powerUps.Select(p => p.GetComponent<Powerup>()).ToList();
		// Every powerup starts at zero weight. Powerup 0 then gets chance 5 with weight -1, and
		// powerup 3 gets weight 1, so the leader and the last car must draw different items, each
		// with three uses.
		powerups.ForEach(p => p.chanceOfPickup = p.weightBasedOnPosition = 0);
		powerups[0].chanceOfPickup = 5;
		powerups[0].weightBasedOnPosition = -1;
		powerups[3].weightBasedOnPosition = 1;
		Assert.True(Scene.Until(() => car.GetHasPowerup(), 150));
		Assert.Equal((place, expected, 3), (PersistentData.Sing.players[0].position, car.GetCurrentItemName(), car.GetPowerupUsesLeft()));
		// Once taken, the box hides its renderer and disables its collider. With respawnTime 2,
		// both must be back 61 frames later.
		Assert.False(box.renderer.enabled || box.enabled);
		Scene.Frames(61);
		Assert.True(box.renderer.enabled && box.enabled);
		Scene.NoExceptions();
	}

	/// <summary>Gives the car one use of the named powerup through a pickup box, then holds and releases the button.</summary>
	static void Use(Vehicle car, string name)
	{
		// Only the named powerup keeps a nonzero chance, weights are cleared, and each candidate
		// is set to one use.
		foreach (var p in car.powerUps.Select(p => p.GetComponent<Powerup>()))
		{
			p.chanceOfPickup = p.name == name ? 100 : 0;
			p.weightBasedOnPosition = 0;
			p.uses = 1;
		}
		// The box is centred on the car, kept for one frame and then destroyed, so only one pickup
		// can happen. The powerup button is then held for one frame and released for one frame.
		var box = Zone("Box", "Pickup", car.transform.position, Vector3.one * 3f);
		Scene.Frames(1);
		Object.Destroy(box.gameObject);
		Assert.Equal(name, car.GetCurrentItemName());
		Input.SetButton("Powerup", true);
		Scene.Frames(1);
		Input.SetButton("Powerup", false);
		Scene.Frames(1);
	}

	[Fact]
	public void EachPowerupDoesWhatItsCodeSays()
	{
		var line = Scene.Race();
		// The brake keeps the human car in place. The other racer's AI is off, so place alone sets
		// its offset along z and its speed.
		Input.SetButton("Brake", true);
		var car = Scene.Started(line);
		var other = line.controllers[1];
		other.GetComponent<AIPathfinding>().enabled = false;
		Action<float, float> place = (z, speed) =>
		{
			other.transform.position = car.transform.position + z * Vector3.forward;
			other.forwardVelocity = speed;
		};
		place(5f, 0f);
		// The pie must make the racer 5 units ahead spin out, leave a Splat and remove the
		// CreamPie object.
		Use(car, "Cream Pie");
		Assert.True(Scene.Until(() => other.IsSpinningOut, 30));
		Assert.True(GameObject.Find("Splat(Clone)") != null && Object.FindObjectOfType(typeof(CreamPie)) == null);

		Scene.Frames(35);
		place(-12f, 0f);
		// Cones must land 2 units behind the car at y = 0. The racer placed 12 units behind at
		// speed 8 must hit them and spin, after which the cones are gone and the user is
		// untouched.
		Use(car, "Traffic Cone");
		var cones = Scene.Find<TrafficCones>();
		Assert.Equal(car.transform.position.z - 2.0, cones.transform.position.z, 2);
		Assert.Equal(0.0, cones.transform.position.y, 3);
		other.forwardVelocity = 8f;
		Assert.True(Scene.Until(() => other.IsSpinningOut, 60));
		Scene.Frames(1);
		Assert.True(cones == null && !car.IsSpinningOut);

		Scene.Frames(35);
		place(-12f, 0f);
		// The shield is held facing the car's forward direction within 2°. A racer hitting from
		// behind spins, the shield is used up, and a later SpinOut affects the car again.
		Use(car, "Balloon Shield");
		Assert.True(car.heldPowerup.GetComponent<Shield>() != null);
		Assert.InRange(Vector3.Angle(car.heldPowerup.transform.forward, car.transform.forward), 0f, 2f);
		other.forwardVelocity = 8f;
		Assert.True(Scene.Until(() => other.IsSpinningOut, 60));
		Scene.Frames(1);
		Assert.True(car.heldPowerup == null && !car.IsSpinningOut);
		car.SpinOut();
		Assert.True(car.IsSpinningOut);

		Scene.Frames(35);
		place(-12f, 0f);
		var racers = line.controllers.Where(v => v != car).ToList();
		Use(car, "Treacle Time");
		// Clocks must show on every other racer but not the user. Controller 5's speed must fall
		// to at most half of 50 × 0.44703925, and the clocks must be gone 40 frames later.
		Assert.True(racers.All(v => v.clocks.activeSelf) && !car.clocks.activeSelf);
		Scene.Frames(55);
		Assert.InRange(line.controllers[5].GetForwardVelocity(), 0f, 50 * 0.44703925 / 2);
		Scene.Frames(40);
		Assert.True(racers.All(v => !v.clocks.activeSelf));

		// With the brake released, Rainbow Ride must stay within 8 units of the path for 60 frames
		// and carry the car past x = -30, after which its rainbow emission stops.
		Input.SetButton("Brake", false);
		Use(car, "Rainbow Ride");
		Scene.Frames(2);
		Assert.True(car.rainbowParticle.particles[0].emit && car.boostParticle.particles[0].emit);
		float off = 0f;
		for (int i = 0; i < 60; i++, Scene.Frames(1)) off = Math.Max(off, OffPath(car.transform.position));
		Assert.False(car.rainbowParticle.particles[0].emit);
		Assert.True(off < 8f && car.transform.position.x < -30f);

		Use(car, "Speed Boost");
		Assert.True(car.boostParticle.particles[0].emit);
		Assert.True(Scene.Until(() => car.GetForwardVelocity() > 40f, 60));
		Scene.Frames(60);
		Assert.False(car.boostParticle.particles[0].emit);
		Scene.NoExceptions();
	}

	[Fact]
	public void ObstaclesMoveAsTheirCodeSaysAndActOnTheCarsThatTouchThem()
	{
		var line = Scene.Race();
		var car = line.controllers[0];
		var spawn = new GameObject("Rock Spawn").transform;
		// The rock spawns 8 units above the car and falls at speed 10 after a wait of 1. Hitting
		// the car must spin it out, hide the mesh, disable the collider and spawn a Dust clone.
		spawn.position = car.transform.position + 8f * Vector3.up;
		var rock = Scene.Add<FallingObstacle>("Rock", spawn);
		rock.transform.localPosition = Vector3.zero;
		rock.tag = "Falling Obstacle";
		rock.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		rock.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		rock.gameObject.AddComponent<AudioSource>();
		rock.fallingSpeed = 10f;
		rock.waitTime = 1f;
		rock.mesh = new GameObject("Rock Mesh");
		rock.mesh.transform.parent = rock.transform;
		rock.groundParticle = EngineLoop.Prefab(new GameObject("Dust"));
		var mover = Scene.Add<MovingObstacle>("Mover");
		var flyer = Scene.Add<FlyingObstacle>("Flyer");
		foreach (var (o, x) in new (HKBehaviour, float)[] { (mover, 30f), (flyer, 50f) })
		{
			// Both movers start at z = 10, midway between ends at z = 0 and z = 20, moving at
			// speed 10.
			o.transform.position = new Vector3(x, 1f, 10f);
			var ends = new[] { 0f, 20f }.Select(z => new GameObject("End").transform).ToArray();
			ends[0].position = new Vector3(x, 1f, 0f);
			ends[1].position = new Vector3(x, 1f, 20f);
			if (o is MovingObstacle m) { m.obstacleTransform = m.transform; m.endpoint1 = ends[0]; m.endpoint2 = ends[1]; m.speed = 10f; }
			if (o is FlyingObstacle f) { f.obstacleTransform = f.transform; f.endpoint1 = ends[0]; f.endpoint2 = ends[1]; f.speed = 10f; }
		}
		// The track is laid along +z. It has a speed pad near z = 15, wind pushing +x over z
		// 45..75, grip-free ice over z 95..125 and a log at z 179..181.
		Zone("Speed Pad", "Speed Boost", new Vector3(-4.5f, 0.5f, 15f), new Vector3(4f, 2f, 2f));
		var wind = Zone("Wind", "Wind Obstacle", new Vector3(-4.5f, 1f, 60f), new Vector3(30f, 4f, 30f)).gameObject.AddComponent<WindObstacle>();
		wind.windForce = 10f;
		wind.windDirection = Vector3.right;
		Zone("Ice", "Slippery Obstacle", new Vector3(0f, 1f, 110f), new Vector3(40f, 4f, 30f)).gameObject.AddComponent<SlipperyObstacle>().grip = 0f;
		Zone("Log", "Ground Obstacle", new Vector3(0f, 1f, 180f), new Vector3(200f, 4f, 2f));

		Assert.True(Scene.Until(() => car.IsSpinningOut, 60));
		Assert.False(rock.mesh.activeSelf || rock.collider.enabled);
		Assert.NotNull(GameObject.Find("Dust(Clone)"));
		// Within 60 frames the mover must turn back near z = 2. Forty frames later the rock must
		// be reset above y = 3, the flyer must head toward -z near z 3..6, and the mover must be
		// near z 14..17.
		Assert.True(Scene.Until(() => !mover.moveTowards1, 60));
		Assert.InRange(mover.transform.position.z, 2f, 2.3f);
		Scene.Frames(40);
		Assert.True(rock.mesh.activeSelf && rock.collider.enabled && rock.transform.position.y > 3f);
		Assert.InRange(Mathf.DeltaAngle(180f, flyer.transform.eulerAngles.y), -4f, 4f);
		Assert.InRange(flyer.transform.position.z, 3f, 6f);
		Assert.InRange(mover.transform.position.z, 14f, 17f);

		Scene.Started(line);
		Assert.True(Scene.Until(() => car.transform.position.z > 16f, 60));
		Assert.True(car.boostParticle.particles[0].emit && Scene.Until(() => car.GetForwardVelocity() > 30f, 30));
		Func<Vector3> step = () => { var at = car.transform.position; Scene.Frames(6); return car.transform.position - at; };
		Scene.Until(() => car.transform.position.z > 50f, 60);
		// step measures the displacement over six frames. Inside the wind it must gain more than 1
		// in x, and past z = 78 its x drift must stay within ±0.1.
		Assert.True(step().x > 1f);
		Scene.Until(() => car.transform.position.z > 78f, 60);
		Assert.InRange(step().x, -0.1f, 0.1f);
		Scene.Until(() => car.transform.position.z > 100f, 60);
		Input.SetAxis("Horizontal", 1f);
		var slide = step();
		Input.SetAxis("Horizontal", 0f);
		// On ice the right stick turns the car more than 15°, yet it keeps sliding within 2° of
		// +z. Fifteen frames after leaving the ice, its motion must follow its facing again.
		Assert.True(Vector3.Angle(slide, Vector3.forward) < 2f && Vector3.Angle(car.transform.forward, Vector3.forward) > 15f);
		Scene.Until(() => car.transform.position.z > 127f, 60);
		Scene.Frames(15);
		Assert.InRange(Vector3.Angle(step(), car.transform.forward), 0f, 2f);
		Assert.True(Scene.Until(() => car.IsSpinningOut, 60) && car.transform.position.z > 178f);
		Scene.NoExceptions();
	}

	[Fact]
	public void WaterAndTrackEffectsRunOnTheirMaterialsTexturesAndSounds()
	{
		var line = Scene.Race(VehicleMode.Water);
		var boat = line.controllers[0];
		var water = Scene.Find<Water>();
		// Each water effect gets its own fresh material so the checks can read offsets and
		// textures separately.
		water.renderer.sharedMaterial = new Material(Shader.Find("Water"));
		water.gameObject.AddComponent<WaterCollision>();
		water.gameObject.AddComponent<WaterAnimation>().speed = 0.5f;
		var scroll = water.gameObject.AddComponent<AnimateWaterTexture>();
		scroll.waterMaterial = new Material(Shader.Find("Water"));
		scroll.speed = new Vector2(0.1f, 0f);
		scroll.hasWaves = true;
		scroll.waveSpeed = 2f;
		var ripples = water.gameObject.AddComponent<RippleMap>();
		ripples.width = ripples.height = 64;
		ripples.waterMaterial = new Material(Shader.Find("Water"));
		ripples.waterLayer = 1 << LayerMask.NameToLayer("Water");
		ripples.waterDelta = 0.1f;
		ripples.splashForce = 4f;
		var eye = Scene.Add<Camera>("Main Camera");
		eye.tag = "MainCamera";
		eye.transform.position = new Vector3(0f, 30f, 0f);
		eye.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		var glass = Scene.Add<MeshRenderer>("Glass");
		glass.materials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };
		glass.gameObject.AddComponent<SetRenderQueue>();
		// SetRenderQueue must give the first material queue 3000 and the second 2000.
		Assert.Equal(new[] { 3000, 2000 }, glass.materials.Select(m => m.renderQueue));
		Func<Vector3, PlaySoundOnTriggerEnter> bell = at =>
		{
			var zone = Zone("Bell", "Untagged", at, new Vector3(4f, 3f, 4f));
			zone.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("Bell", 44100, 1, 44100, false);
			return zone.gameObject.AddComponent<PlaySoundOnTriggerEnter>();
		};
		// The early bell is centred on the boat's start and the late one 15 units ahead. Only the
		// late one must play and then disable itself; the early one stays enabled and silent.
		var early = bell(boat.transform.position);
		var late = bell(boat.transform.position + 15f * Vector3.forward);

		Scene.Started(line);
		var filter = water.GetComponent<MeshFilter>();
		Assert.Same(filter.mesh, water.GetComponent<MeshCollider>().sharedMesh);
		var offset = water.renderer.sharedMaterial.mainTextureOffset;
		// The water's texture offset must have passed 1 in x, with y equal to sin x. The wave
		// offset must be 20 times the scroll material's x offset.
		Assert.True(offset.x > 1f && Mathf.Abs(offset.y - Mathf.Sin(offset.x)) < 1e-5f);
		Assert.Equal(20f * scroll.waterMaterial.mainTextureOffset.x, scroll.GetWaveOffset(), 3);
		Assert.Same(ripples.texBuffer, ripples.waterMaterial.mainTexture);
		Assert.Equal(Color.black, ripples.texBuffer.GetPixel(29, 30));
		// A one-frame mouse press at the screen centre must turn pixel (29, 30) away from black
		// within 4 frames, with pixel (31, 30) matching it.
		Input.SetMouse(new Vector3(640f, 360f, 0f), true);
		Scene.Frames(1);
		Input.SetMouse(new Vector3(640f, 360f, 0f), false);
		Assert.True(Scene.Until(() => !ripples.texBuffer.GetPixel(29, 30).Equals(Color.black), 4));
		Assert.Equal(ripples.texBuffer.GetPixel(29, 30), ripples.texBuffer.GetPixel(31, 30));

		Assert.True(Scene.Until(() => !late.enabled, 60));
		Assert.True(late.GetComponent<HKAudioController>().IsAudioPlaying(0) && early.enabled && !early.GetComponent<HKAudioController>().IsAudioPlaying(0));
		var sources = Scene.All<HKAudioSource>();
		var engine = sources.First(s => s.originalAudioSourceTransform == boat.transform).GetComponent<AudioSource>();
		var other = sources.First(s => s.originalAudioSourceTransform == line.controllers[5].transform);
		// The other racer's engine source's local position must lie within 2 units of the boat's
		// position minus that racer's position.
		Assert.InRange((other.transform.localPosition - (boat.transform.position - line.controllers[5].transform.position)).magnitude, 0f, 2f);
		Assert.Equal(0.35f, engine.volume, 3);
		PersistentData.Sing.players[0].fxVolume = 0.5f;
		engine.GetComponent<VolumeController>().UpdateVolume();
		// Setting fxVolume to 0.5 and updating must scale the engine volume from 0.35 to 0.175.
		Assert.Equal(0.175f, engine.volume, 3);
		boat.Pause();
		Assert.False(engine.isPlaying);
		boat.UnPause();
		Assert.True(engine.isPlaying);
		water.transform.position = new Vector3(5f, 0f, 5f);
		// With the water moved to (5, 0, 5), the point (6, 0, 7) must map to (1, 2), its offset
		// from the water in x and z.
		Assert.Equal(new Vector2(1f, 2f), scroll.GetMeshCoord(new Vector3(6f, 0f, 7f)));
		Scene.NoExceptions();
	}
}
