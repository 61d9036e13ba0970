/*
 * Drives adventure missions through the game's scenes and checks how each mission type ends, what
 * it saves and what the results screen shows. Mission enters a mission through the menus and
 * presses Continue on its instructions, while Held builds a scene without menus and keeps the
 * human on the brake for rule tests. Most tests collect every FinishedAdventure value in a list,
 * so both the count and the kind of ends can be checked. Saved then checks the lap info, Results
 * the stars and the return to MissionSelect, and every test ends with NoExceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AdventureTests
{
	static PersistentData Data => PersistentData.Sing;

	/// <summary>A mission entered from the menus: its pieces are laid before the first frame, then the instructions are
	/// read and Continue pressed. The countdown runs on; the adventure's ends are recorded.</summary>
	static StartingLine Mission(MissionType type, Action pieces, List<AdventureState> ends, int number = 1, Action<PersistentData> setup = null)
	{
		// The caller's setup runs after the mission's own, so it sees what the mission set and can
		// replace it; the second time-attack run uses this to hand back the first run's players.
		Scene.IngameRace(Mode.Adventure, d => { Scene.Mission(type, number)(d); setup?.Invoke(d); });
		pieces?.Invoke();
		// The handler is attached before any frame runs, so even an end in the first frames lands
		// in the list.
		Scene.Find<AdventureTracker>().FinishedAdventure += (s, e) => ends.Add(e.Value);
		Scene.Frames(20);
		Scene.Find<InstructionsMenu>().button.SendMessage("OnClick");
		return Scene.Find<StartingLine>();
	}

	/// <summary>The mission's saved lap info: its best times are the tracker's timer, as is the last race's total.</summary>
	static void Saved(AdventureTracker tracker, string track = "Adventure 01")
	{
		var info = Data.players[0].lapInfo[track];
		// The tracker's stopwatch is the reference: over five seconds shows a real run was timed
		// and not an end at once.
		float time = (float)tracker.timer.Elapsed.TotalSeconds;
		Assert.True(time > 5f);
		// The best lap and the best total must both equal the timer exactly, while the last race's
		// total need only match to two decimal places.
		Assert.Equal((time, time), (info.bestLap, info.bestTotalTime));
		Assert.Equal(time, info.totalTimeLastRace, 2);
	}

	/// <summary>The results that follow: MissionResults shows the stars, Continue goes back to MissionSelect and keeps them.</summary>
	static void Results(int stars, int number = 1)
	{
		Assert.Equal(IngameMenus.MissionResults, Data.IngameMenu);
		Scene.Frames(20);
		var panel = Scene.Find<StarResults>();
		// Stars are counted as sprites named Star(Clone) under the panel, so three earned stars
		// give three such sprites.
		Assert.Equal(stars, panel.GetComponentsInChildren<UISprite>().Count(s => s.name == "Star(Clone)"));
		panel.continueButton.SendMessage("OnClick");
		Scene.Frames(20);
		// Scores are kept by slot number - 1: mission 1 reads slot 0, mission 3 slot 2.
		Assert.Equal((Menus.MissionSelect, "Menu", stars), (Data.Menu, Application.loadedLevelName, Data.players[0].missionScores[number - 1]));
	}

	[Fact]
	public void ACollectMissionCountsPickupsAndMissesAddsTimeEachLapAndEndsAtTheTarget()
	{
		var ends = new List<AdventureState>();
		var line = Mission(MissionType.Collect, () =>
		{
			Scene.Collectable(0, 0.6f);
			Scene.Collectable(0, 0.8f, 8f, true);
			Scene.Collectable(6, 0.5f);
		}, ends);
		var tracker = Scene.Find<AdventureTracker>();
		// With a target of three, the asserts below expect three items collected and one missed
		// when the mission finishes.
		tracker.collectTarget = 3;
		var bonuses = new List<float>();
		tracker.OnTimeBonus += (s, e) => bonuses.Add(e.Value);
		Scene.Drive(line);
		Assert.Equal(new[] { AdventureState.Finished }, ends);
		Assert.Equal((3, 1), (tracker.itemsCollected, tracker.itemsMissed));
		Assert.Equal(new[] { 90f - 2 * 10f }, bonuses); // the timeout less ten seconds a lap, at the start of lap 2
		// The bonus total equals that one bonus of 70 s to three decimals, so no other lap added
		// time.
		Assert.Equal(70.0, tracker.bonus.TotalSeconds, 3);
		Saved(tracker);
		Results(3);
		Scene.NoExceptions();
	}

	[Fact]
	public void AGatesMissionCountsTheGatesEnteredAndMissedAndEndsWithTheLap()
	{
		var ends = new List<AdventureState>();
		var gates = new List<Gate>();
		var line = Mission(MissionType.Gates, () => gates.AddRange(new[] {
			Scene.Gate(0, 0, 0.7f), Scene.Gate(1, 5, 0.5f), Scene.Gate(2, 7, 0.5f), Scene.Gate(3, 12, 0.3f, 10f) }), ends);
		var tracker = Scene.Find<AdventureTracker>();
		// One frame after Continue every gate must already be visible; after the run all of them
		// are hidden again.
		Scene.Frames(1);
		Assert.All(gates, g => Assert.True(g.visible));
		Scene.Drive(line);
		Assert.Equal(new[] { AdventureState.Finished }, ends);
		// Four gates were laid and three entered, and Results below expects two stars for this
		// run.
		Assert.Equal((4, 3), (tracker.gates.Count, tracker.gatesEntered));
		Assert.All(gates, g => Assert.False(g.visible));
		Saved(tracker);
		Results(2);
		Scene.NoExceptions();
	}

	[Fact]
	public void ADiscoverMissionEndsWhenEveryHiddenItemIsFound()
	{
		var ends = new List<AdventureState>();
		var items = new List<HiddenItem>();
		var line = Mission(MissionType.Discover, () => items.AddRange(new[] { Scene.HiddenItem(0, 0.6f), Scene.HiddenItem(6, 0.5f), Scene.HiddenItem(10, 0.5f) }), ends);
		var tracker = Scene.Find<AdventureTracker>();
		Scene.Drive(line);
		Assert.Equal(new[] { AdventureState.Finished }, ends);
		Assert.Equal((3, 3), (tracker.hiddenItems.Count, tracker.itemsFound));
		// Each found item's object is deactivated, and three of three found gives three stars.
		Assert.All(items, i => Assert.False(i.gameObject.activeSelf));
		Saved(tracker);
		Results(3);
		Scene.NoExceptions();
	}

	[Fact]
	public void ATimeAttackIsRecordedAsAGhostThatTheNextRunRacesUntilItHandsOverToTheAI()
	{
		var ends = new List<AdventureState>();
		var line = Mission(MissionType.TimeAttack, null, ends, 3);
		var tracker = Scene.Find<AdventureTracker>();
		var players = Data.players;
		Scene.Drive(line);
		Assert.Equal(new[] { AdventureState.Finished }, ends);
		// The first run has only the player's car, since no ghost record exists yet.
		Assert.Single(line.controllers);
		Saved(tracker, "Adventure 03");
		float best = players[0].lapInfo["Adventure 03"].bestTotalTime;
		var record = players[0].mission3GhostPositions;
		// The count must lie within 5% of itself of best time divided by the recording interval,
		// one sample per interval: a count of 200 allows 190 to 210.
		Assert.Equal(best / Prefs.GHOST_RECORDING_INTERVAL, record.Count, 0.05f * record.Count);
		Assert.Equal(record.Count, players[0].mission3GhostRotations.Count);
		// Index 2 of a sample is z, as the Vector3 built from p[0], p[1], p[2] below shows.
		Assert.InRange(record[0][2], -3.5f, -2.5f);
		Assert.InRange(record.Last()[2], -6f, 2f);
		Results(3, 3);

		// The next run: the ghost drives the record while the human waits two seconds, then the AI takes it on.
		line = Mission(MissionType.TimeAttack, null, ends, 3, d => d.players = players);
		tracker = Scene.Find<AdventureTracker>();
		// The second run finds the saved record and adds a second car, which carries the player's
		// mesh and animator names.
		Assert.Equal(2, line.controllers.Count);
		var car = line.controllers[1];
		Assert.Equal(line.controllers[0].vehicleMeshTransform.GetChild(0).name, car.vehicleMeshTransform.GetChild(0).name);
		Assert.Equal(line.controllers[0].GetComponentInChildren<Animator>().name, car.GetComponentInChildren<Animator>().name);
		// Braking keeps the human back while the ghost pulls ahead on its record.
		Input.SetButton("Brake", true);
		Assert.True(Scene.Until(() => car.GetComponent<Ghost>() != null, 150));
		var ghost = car.GetComponent<Ghost>();
		Scene.Frames(1);
		Assert.Equal(GhostMode.Play, ghost.mode);
		Assert.All(car.GetComponentsInChildren<Renderer>(), r => Assert.Equal("Custom/Ghost", r.sharedMaterial.shader.name));
		float off = 0f;
		// For each frame, off keeps the largest distance from the ghost car to its nearest
		// recorded point.
		Func<float> fromRecord = () => record.Min(p => (new Vector3(p[0], p[1], p[2]) - car.transform.position).magnitude);
		for (int i = 0; i < 60; i++, Scene.Frames(1)) off = Math.Max(off, fromRecord());
		Input.SetButton("Brake", false);
		// After 60 braked frames the human is still behind z = -2 while the ghost is past z = 10.
		Assert.True(line.controllers[0].transform.position.z < -2f && car.transform.position.z > 10f);
		Assert.True(Scene.Until(() => { off = Math.Max(off, fromRecord()); return ghost.mode != GhostMode.Play; }, 600));
		// Staying within 3 m of the record the whole time shows the ghost replayed it.
		Assert.InRange(off, 0f, 3f);
		Assert.Equal(GhostMode.AI, ghost.mode);
		// Once in AI mode the controller, pathfinding and character controller are all on, and the
		// car drives at exactly its maxSpeed.
		Assert.True(car.enabled && car.GetComponent<AIPathfinding>().enabled && car.GetComponent<CharacterController>().enabled);
		Assert.Equal(car.maxSpeed, car.GetForwardVelocity(), 3);
		var handedAt = car.transform.position;
		Scene.Drive(line);
		Assert.True((car.transform.position - handedAt).magnitude > 20f);
		// The list now holds the first run's end and this one's.
		Assert.Equal(new[] { AdventureState.Finished, AdventureState.Finished }, ends);
		var info = players[0].lapInfo["Adventure 03"];
		Assert.Equal(best, info.bestTotalTime);
		// The braked run is more than a second slower, so the best total stays and the same record
		// list object is kept.
		Assert.True(info.totalTimeLastRace > best + 1f);
		Assert.Same(record, players[0].mission3GhostPositions);
		Scene.NoExceptions();
	}

	/// <summary>Rule tests: a mission scene without menus, awake, the human held on the brake; the adventure's ends are recorded.</summary>
	static AdventureTracker Held(MissionType type, List<AdventureState> ends, int number = 1, Action<PersistentData> setup = null)
	{
		// Unlike Mission there are no menus and no instructions to press; the brake is held from
		// the start.
		Scene.Race(gameMode: Mode.Adventure, setup: d => { Scene.Mission(type, number)(d); setup?.Invoke(d); });
		var tracker = Scene.Find<AdventureTracker>();
		tracker.FinishedAdventure += (s, e) => ends.Add(e.Value);
		Input.SetButton("Brake", true);
		return tracker;
	}

	[Theory, InlineData(MissionType.Gates, true), InlineData(MissionType.Discover, true), InlineData(MissionType.TimeAttack, false)]
	public void GatesAndDiscoverEndAtTheirTimeoutTimeAttackRunsOn(MissionType type, bool timesOut)
	{
		var ends = new List<AdventureState>();
		var tracker = Held(type, ends);
		tracker.timeout = 2f;
		Scene.Frames(90 + 90);
		// Gates and Discover end once with TimedOut and stop their timer; the time attack records
		// no end and its timer keeps running.
		Assert.Equal(timesOut ? new[] { AdventureState.TimedOut } : new AdventureState[0], ends);
		Assert.Equal((!timesOut, timesOut), (tracker.timer.IsRunning, Data.players[0].hasFinishedRace));
		// A timeout saves no best total, which stays at 0.
		Assert.Equal(0f, Data.players[0].lapInfo["Adventure 01"].bestTotalTime);
		Scene.Frames(90);
		// Ninety frames later the timed-out missions show MissionResults, while the time attack is
		// still in Game.
		Assert.Equal(timesOut ? IngameMenus.MissionResults : IngameMenus.Game, Data.IngameMenu);
		Scene.NoExceptions();
	}

	[Fact]
	public void WithoutAnAdventureTrackerItsPanelAndCollectablesTakeThemselvesAway()
	{
		Scene.Race(gameMode: Mode.Adventure);
		// The tracker is removed before the collectable and the HUD are added, and two frames
		// later both have taken themselves away.
		Object.DestroyImmediate(Scene.Find<AdventureTracker>());
		Scene.Collectable(0, 0.5f);
		Scene.RaceHud();
		Scene.Frames(2);
		Assert.Empty(Scene.All<AdventureHUD>());
		Assert.Empty(Scene.All<Collectable>());
		Scene.NoExceptions();
	}

	[Fact]
	public void ThePauseMenuStopsTheMissionClockSoItCannotTimeOut()
	{
		var ends = new List<AdventureState>();
		var tracker = Held(MissionType.Collect, ends);
		tracker.timeout = 2f;
		var pauser = Scene.Find<PauseController>();
		Scene.Frames(90 + 30);
		pauser.Pause();
		// The elapsed time read at the pause must be unchanged after 90 paused frames, with no end
		// recorded.
		var at = tracker.timer.Elapsed;
		Scene.Frames(90);
		Assert.Equal((at, IngameMenus.Pause), (tracker.timer.Elapsed, Data.IngameMenu));
		Assert.Empty(ends);
		pauser.UnPause();
		Scene.Frames(40);
		// Forty frames after unpausing, the remaining time runs out and one TimedOut is recorded.
		Assert.Equal(new[] { AdventureState.TimedOut }, ends);
		Scene.NoExceptions();
	}

	[Fact]
	public void EnteringEveryGateEndsTheMissionBeforeTheLapEnds()
	{
		var ends = new List<AdventureState>();
		var tracker = Held(MissionType.Gates, ends);
		Scene.Gate(0, 0, 0.5f);
		Scene.Gate(1, 0, 0.9f);
		Input.SetButton("Brake", false);
		Scene.Until(() => ends.Any(), 300);
		Assert.Equal(new[] { AdventureState.Finished }, ends);
		Assert.Equal(2, tracker.gatesEntered);
		// The car is between z = 18 and 20 when the second gate ends the mission, short of the end
		// of the lap.
		Assert.InRange(Scene.Find<StartingLine>().controllers[0].transform.position.z, 18f, 20f);
		Scene.NoExceptions();
	}

	/// <summary>The ghost's record is replaced only by a run at least as fast as the best before it.</summary>
	[Theory, InlineData(60f, true), InlineData(1f, false)]
	public void OnlyTheBestTimeAttackRunIsKeptAsTheGhost(float bestBefore, bool replaced)
	{
		var ends = new List<AdventureState>();
		// The old record is one sample at z = 50, so it can be told from a new recording.
		var old = new List<float[]> { new float[] { 0f, 0f, 50f } };
		Held(MissionType.TimeAttack, ends, 7, d =>
		{
			var info = d.players[0].lapInfo["Adventure 07"];
			info.bestTotalTime = bestBefore;
			// The changed info is stored back under the same key before the run starts.
			d.players[0].lapInfo["Adventure 07"] = info;
			d.players[0].mission7GhostPositions = old;
			d.players[0].mission7GhostRotations = new List<float[]> { new float[] { 0f, 0f, 0f, 1f } };
		});
		Scene.Frames(90 + 120);
		// The race is finished for player 0 directly, after 210 frames.
		Scene.Find<PositionTracker>().FinishRaceForPlayer(0, true);
		Assert.Equal(new[] { AdventureState.Finished }, ends);
		var record = Data.players[0].mission7GhostPositions;
		// A best of 60 s is beaten, so a new record of 15 to 20 samples replaces the old one; a
		// best of 1 s is not, and the very same old list stays.
		if (replaced) Assert.InRange(record.Count, 15, 20);
		else Assert.Same(old, record);
		Scene.NoExceptions();
	}
}
