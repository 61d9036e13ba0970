using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HudTests
{
	/// <summary>Adds the text to what was seen if it is shown (not null) and new.</summary>
	static void Note(List<string> seen, string text)
	{
		if (!string.IsNullOrEmpty(text) && (seen.Count == 0 || seen.Last() != text)) seen.Add(text);
	}

	static string Shown(UIWidget w) => !w.gameObject.activeInHierarchy || w.alpha == 0f ? null : w is UILabel l ? l.text : ((UISprite)w).spriteName;

	static Transform Child(Component c, string name) => c.GetComponentsInChildren<Transform>().Single(t => t.name == name);

	/// <summary>Runs frames recording what the label shows, until the player's car is handed over.</summary>
	static List<string> CountDown(StartingLine line, UILabel label)
	{
		var seen = new List<string>();
		Assert.True(Scene.Until(() => { Note(seen, Shown(label)); return line.controllers[0].GetComponent<PlayerController>().enabled; }, 150));
		return seen;
	}

	static PersistentData Data => PersistentData.Sing;

	/// <summary>Two humans race (both cars take the stick): each panel counts down, then follows its own player's place,
	/// lap, times and powerup, tells of the final lap over a faded music, and ends with the win or the place.</summary>
	[Fact]
	public void EachHumanHasAPanelThatFollowsTheirRaceFromTheCountdownToTheirPlace()
	{
		var line = Scene.Race(humans: 2);
		Scene.RaceHud();
		var panels = Scene.All<PlayerHUD>().OrderBy(p => p.playerId).ToList();
		Assert.Equal(new[] { 0, 1 }, panels.Select(p => p.playerId));
		Assert.Empty(Scene.All<AdventureHUD>());
		var car = line.controllers[0];
		var tracker = line.Find<PositionTracker>();
		Scene.PickupBox(new Vector3(0f, 1f, 15f), car, "Speed Boost");
		var shown = new[] { new List<string>(), new List<string>() };
		List<string> laps = new List<string>(), powerups = new List<string>();
		float music = 1f;
		(string, string) during = default;
		for (int frame = 0, next = 1, press = 0; frame < 3000 && Data.IngameMenu == IngameMenus.Game; frame++)
		{
			if (car.GetComponent<PlayerController>().enabled) next = Scene.Steer(car, next);
			if (powerups.Count == 1 && press < 2) Input.SetButton("Powerup", ++press == 1);
			EngineLoop.Frame(1f / 30f);
			for (int i = 0; i < 2; i++) Note(shown[i], Shown(panels[i].countdown));
			Note(laps, Shown(panels[0].lap));
			Note(powerups, Shown(panels[0].powerup));
			music = Math.Min(music, VolumeController.musicVolumeOverride);
			if (frame == 300) during = (panels[0].timer.text, "Time: " + tracker.GetCurrentLapTime(0).GetLapString());
		}
		Assert.Equal(IngameMenus.RaceResults, Data.IngameMenu);
		Assert.Equal(during.Item2, during.Item1);
		Assert.Equal(new[] { "3", "2", "1", "GO!", "Final Lap!", "You Win!" }, shown[0]);
		Assert.Equal(new[] { "3", "2", "1", "GO!", "Final Lap!", "You finished 2nd!" }, shown[1]);
		Assert.Equal(new[] { "Lap: 1/3", "Lap: 2/3", "Lap: 3/3" }, laps);
		Assert.Equal(new[] { "Boost 03", "Boost 02" }, powerups);
		Assert.False(panels[1].powerup.gameObject.activeSelf);
		Assert.Equal(("1st", "2nd"), (panels[0].position.text, panels[1].position.text));
		Color first = panels[0].position.color, second = panels[1].position.color;
		Assert.Equal((Math.Round(Prefs.GOLD.g, 2), Math.Round(Prefs.GOLD.b, 2), 1.0), (Math.Round(first.g, 2), Math.Round(first.b, 2), Math.Round(second.b, 2)));
		Assert.Equal(("Total: " + tracker.GetTotalLapTime(0).GetLapString(), "Best: " + tracker.GetBestLapTime(0).GetLapString()), (panels[0].timer.text, panels[0].bestlap.text));
		Assert.Equal((0f, 1f), (music, VolumeController.musicVolumeOverride));
		Scene.NoExceptions();
	}

	/// <summary>With no position tracker the panel goes at its start with its own error, and resets the music's fade.</summary>
	[Fact]
	public void WithoutATrackerThePanelGoesWithItsError()
	{
		Object.DestroyImmediate(Scene.Race().Find<PositionTracker>());
		Scene.RaceHud();
		VolumeController.musicVolumeOverride = 0f;
		Scene.Frames(1);
		Assert.Empty(Scene.All<PlayerHUD>());
		Assert.Equal(1f, VolumeController.musicVolumeOverride);
		Assert.Contains("Exception: MissingReferenceException: Must have a position tracker in the scene.", Scene.Log);
	}

	/// <summary>A collect mission: the one adventure panel counts down, then shows the items collected, the time, the
	/// time left with each lap's bonus, and the mission's end.</summary>
	[Fact]
	public void TheAdventurePanelFollowsTheMissionFromTheCountdownToItsEnd()
	{
		var line = Scene.Race(gameMode: Mode.Adventure);
		var adventure = line.Find<AdventureTracker>();
		adventure.collectTarget = 3;
		Scene.RaceHud();
		var hud = Scene.All<AdventureHUD>().Single();
		Assert.Empty(Scene.All<PlayerHUD>());
		Assert.Equal(new[] { "3", "2", "1", "GO!" }, CountDown(line, hud.startCountdown));
		Assert.Equal("0/3", hud.completion.text);
		adventure.OnCollectablePickup();
		Scene.Frames(1);
		Assert.Equal("1/3", hud.completion.text);
		Assert.Equal(("Time:  " + adventure.timer.Elapsed.GetLapString(), (TimeSpan.FromSeconds(90) - adventure.timer.Elapsed).GetLapString()), (hud.timer.text, hud.countdown.text));
		int next = 1;
		Assert.True(Scene.Until(() => { next = Scene.Steer(line.controllers[0], next); return hud.bonus.gameObject.activeSelf; }, 900));
		var at = hud.bonus.transform.localPosition;
		Assert.Equal(("70", TimeSpan.FromSeconds(70), (TimeSpan.FromSeconds(160) - adventure.timer.Elapsed).GetLapString()), (hud.bonus.text, adventure.bonus, hud.countdown.text));
		Scene.Frames(15);
		Assert.True(hud.bonus.transform.localPosition.y < at.y && hud.bonus.alpha < 1f);
		Scene.Frames(16);
		Assert.Equal((false, at), (hud.bonus.gameObject.activeSelf, hud.bonus.transform.localPosition));
		adventure.OnCollectablePickup();
		adventure.OnCollectablePickup();
		Scene.Frames(1);
		Assert.Equal(("3/3", "Adventure Complete!"), (hud.completion.text, Shown(hud.startCountdown)));
		Assert.Equal("Best:  " + TimeSpan.FromSeconds(Data.players[0].lapInfo["Adventure 01"].bestTotalTime).GetLapString(), hud.bestlap.text);
		Scene.NoExceptions();
	}

	/// <summary>Each racer's head sits on the map where the racer is on the track (the guide's 200 m by 100 m over the
	/// 256 x 128 map, turned half round); a head spins while its racer spins out, then turns upright.</summary>
	[Fact]
	public void TheMapPlacesEachRacersHeadFromItsPosition()
	{
		var line = Scene.Race();
		var hud = Scene.RaceHud();
		var guide = line.Find<MapGuide>().transform.position;
		Assert.True(Scene.Until(() => line.controllers[0].GetComponent<PlayerController>().enabled, 150));
		Scene.Frames(60);
		var map = Child(hud.mapView, "Map(Clone)");
		Assert.Equal((new Vector3(118f, 0f, 0f), new Vector3(256f, 128f, 1f)), (map.localPosition, map.localScale));
		Assert.Equal(0f, Mathf.DeltaAngle(180f, map.localEulerAngles.z), 3);
		foreach (var car in line.controllers)
		{
			int id = car.GetComponent<Player>().id;
			var at = car.transform.position - guide;
			var head = Child(hud.mapView, "Player " + id + " - Avatar");
			Assert.InRange((head.localPosition - map.localPosition - new Vector3(at.x / 200f * 256f, at.z / 100f * 128f, 0.2f * id - 2f)).magnitude, 0f, 0.01f);
		}
		var spun = Child(hud.mapView, "Player 0 - Avatar");
		line.controllers[0].SpinOut();
		Scene.Frames(10);
		Assert.InRange(Mathf.DeltaAngle(0f, spun.localEulerAngles.z), 30f, 90f);
		Assert.True(Scene.Until(() => !line.controllers[0].IsSpinningOut, 60));
		Scene.Frames(30);
		Assert.InRange(Vector3.Angle(spun.up, Vector3.up), 0f, 0.5f);
		Scene.NoExceptions();
	}

	/// <summary>The following minimap has a head for each racer and keeps the player's in its middle over their place on the track (the
	/// 60 m by 120 m track drawn 6 by 12), turns with the player's heading, and draws with the map shader and radius.</summary>
	[Fact]
	public void TheFollowingMapKeepsThePlayersHeadOverTheirPlace()
	{
		var line = Scene.Race();
		var track = Scene.TrackCollision();
		var view = Scene.FollowingMap(track);
		var car = line.controllers[0].transform;
		Assert.True(Scene.Until(() => line.controllers[0].GetComponent<PlayerController>().enabled, 150));
		Input.SetAxis("Horizontal", 1f);
		Scene.Frames(20);
		var map = view.GetComponentInChildren<Map>().transform;
		var heads = view.GetComponentsInChildren<Transform>().Where(t => t.name == car.name + " - Avatar").ToList();
		Assert.True(heads.Count == line.controllers.Count && heads.Count > 1);
		var head = heads[0];
		Assert.Equal(new Vector3(0.5f, 0.5f, -0.01f), head.position);
		var at = (car.position - track.transform.position) * 0.1f;
		Assert.InRange(((Quaternion.Inverse(map.rotation) * (head.position - map.position)).ScaleBy(1, 1, 0) - new Vector3(at.x, at.z)).magnitude, 0f, 0.01f);
		Assert.Equal(0f, Mathf.DeltaAngle(car.eulerAngles.y, map.eulerAngles.z), 2);
		Assert.True(car.eulerAngles.y > 20f);
		var drawing = map.renderer.material;
		Assert.Equal(("Custom/Map", 0.5f), (drawing.shader.name, drawing.GetFloat("_Radius")));
		Scene.NoExceptions();
	}

	/// <summary>HUD makes the gamepad's top-down view: its camera follows player 0 along the path with the racers' heads
	/// on screen where they are, the view button frames the whole track and back, and the cameras are off in menus.</summary>
	[Fact]
	public void TheHudMakesTheGamepadViewThatFollowsThePlayerOrTheTrack()
	{
		var line = Scene.Race();
		var track = Scene.TrackCollision().GetBounds();
		var hud = Scene.RaceHud();
		var panel = Scene.All<PlayerHUD>().Single();
		var pad = Scene.All<GamepadHUD>().Single();
		Assert.Equal((0, 0, hud.transform), (panel.playerId, pad.playerId, pad.transform.parent));
		Assert.True(Scene.Until(() => line.controllers[0].GetComponent<PlayerController>().enabled, 150));
		Scene.Frames(30);
		var tracker = line.Find<PositionTracker>();
		Assert.InRange((pad.sceneCam.transform.position - tracker.GetPosAlongPath(0) - Prefs.GAMEPAD_CAM_DIST * Vector3.up).magnitude, 0f, 1f);
		var heads = pad.guiCam.GetComponentsInChildren<UISprite>();
		Assert.Equal(10, heads.Length);
		var cam = pad.sceneCam.transform.position;
		float scale = 360f / ((cam.y - line.controllers[0].transform.position.y) * (float)Math.Tan(Math.PI / 6));
		foreach (var v in line.controllers.Where(v => (v.transform.position - cam).ScaleBy(1, 0, 1).magnitude < 50f))
		{
			var off = (v.transform.position - cam) * scale;
			Assert.InRange((heads[line.controllers.IndexOf(v)].transform.localPosition.ScaleBy(1, 1, 0) - new Vector3(off.x, off.z)).magnitude, 0f, 4f);
		}
		var view = Child(pad, "View Button").gameObject;
		view.SendMessage("OnClick");
		Scene.Frames(30);
		Assert.InRange((pad.sceneCam.transform.position - track.center - 120f * Vector3.up).magnitude, 0f, 0.5f);
		Assert.InRange(Vector3.Angle(pad.sceneCam.transform.up, -Vector3.forward), 0f, 1f);
		view.SendMessage("OnClick");
		Scene.Frames(30);
		Assert.InRange((pad.sceneCam.transform.position - tracker.GetPosAlongPath(0) - Prefs.GAMEPAD_CAM_DIST * Vector3.up).magnitude, 0f, 3f);
		Func<bool> shown = () => hud.hudCamera.enabled && pad.guiCam.enabled && pad.sceneCam.enabled && pad.waterCam.enabled;
		Assert.True(shown());
		Data.IngameMenu = IngameMenus.Pause;
		Assert.False(hud.hudCamera.enabled || pad.guiCam.enabled || pad.sceneCam.enabled || pad.waterCam.enabled);
		Data.IngameMenu = IngameMenus.Game;
		Assert.True(shown());
		Scene.NoExceptions();
	}

	static readonly Vector3[][] Middles = {
		null,
		new[] { Vector3.zero },
		new[] { new Vector3(0, 180), new Vector3(0, -180) },
		new[] { new Vector3(-320, 180), new Vector3(320, 180), new Vector3(0, -180) },
		new[] { new Vector3(-320, 180), new Vector3(320, 180), new Vector3(-320, -180), new Vector3(320, -180) } };

	/// <summary>Each panel's messages sit in the middle of its player's view; the map is at the left for one or two
	/// humans, in the middle for three or four; a race with no human can't have a HUD.</summary>
	[Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4)]
	public void EachPanelSitsInItsPlayersViewAndTheMapMovesToTheMiddleForThreeOrMore(int humans)
	{
		var line = Scene.Race(humans: humans);
		var hud = Scene.RaceHud();
		Scene.Frames(1);
		if (humans == 0)
		{
			Assert.Contains(Scene.Log, l => l.StartsWith("Exception") && l.Contains("Unsupported number of players: 0"));
			Assert.Empty(Scene.All<PlayerHUD>());
			return;
		}
		var panels = Scene.All<PlayerHUD>().OrderBy(p => p.playerId).ToList();
		Assert.Equal(Middles[humans], panels.Select(p => p.countdown.transform.localPosition));
		Assert.Equal(Middles[humans], Enumerable.Range(0, humans).Select(i => (Vector3)line.cams[i].camera.pixelRect.center - new Vector3(640f, 360f)));
		var side = humans < 3 ? (UIAnchor.Side.Left, UIWidget.Pivot.Left) : (UIAnchor.Side.Center, UIWidget.Pivot.Center);
		Assert.Equal(side, (hud.mapAnchor.side, hud.mapView.pivot));
		Scene.NoExceptions();
	}

	/// <summary>While the track's intro shows, the panel's countdown holds at 3 and the gamepad's cameras are off; closing
	/// the intro runs the countdown on with the cameras.</summary>
	[Fact]
	public void ThePanelsHoldWhileTheIntroShows()
	{
		Scene.IngameRace();
		var panel = Scene.All<PlayerHUD>().Single();
		var pad = Scene.All<GamepadHUD>().Single();
		Scene.Frames(60);
		Assert.Equal(("3", false, false), (Shown(panel.countdown), pad.guiCam.enabled, pad.sceneCam.enabled));
		Scene.All<IntroMenu>().Single().button.SendMessage("OnClick");
		Assert.Equal(new[] { "3", "2", "1", "GO!" }, CountDown(Scene.All<StartingLine>().Single(), panel.countdown));
		Assert.True(pad.guiCam.enabled && pad.sceneCam.enabled);
		Scene.NoExceptions();
	}

	/// <summary>Turning back shows Wrong Way on the player's panel; it fades and goes after 0.75 s.</summary>
	[Fact]
	public void TurningBackShowsWrongWayUntilItFades()
	{
		var line = Scene.Race();
		Scene.RaceHud();
		var panel = Scene.All<PlayerHUD>().Single();
		CountDown(line, panel.countdown);
		Scene.Frames(30);
		var car = line.controllers[0];
		Input.SetAxis("Horizontal", 1f);
		Scene.Until(() => Vector3.Dot(car.transform.forward, -Vector3.forward) > 0.98f, 120);
		Input.SetAxis("Horizontal", 0f);
		Assert.True(Scene.Until(() => Shown(panel.countdown) == "Wrong Way!", 60));
		Scene.Frames(15);
		Assert.True(panel.countdown.alpha < 1f);
		Assert.True(Scene.Until(() => !panel.countdown.gameObject.activeSelf, 10));
		Scene.NoExceptions();
	}

	/// <summary>The held powerup shows its picture, with the uses left for those used three times; the water track's
	/// cones are named as the AI knows them.</summary>
	[Theory, InlineData("Speed Boost", "Boost 03"), InlineData("Cream Pie", "Pie 03"), InlineData("Balloon Shield", "Balloon Shield"),
		InlineData("Traffic Cone Water", "Cone 03"), InlineData("Treacle Time", "Clock"), InlineData("Rainbow Ride", "Rainbow")]
	public void TheHeldPowerupShowsItsPicture(string powerup, string sprite)
	{
		var line = Scene.Race(powerup.EndsWith("Water") ? VehicleMode.Water : VehicleMode.Land);
		Scene.RaceHud();
		var car = line.controllers[0];
		car.powerUps[3].name = powerup.StartsWith("Traffic") ? powerup : "Traffic Cone";
		Scene.PickupBox(car.transform.position, car, powerup);
		Scene.Frames(2);
		Assert.Equal(sprite, Shown(Scene.All<PlayerHUD>().Single().powerup));
		Scene.NoExceptions();
	}

	/// <summary>What the adventure panel counts and shows for each mission type: items collected of the target, gates
	/// entered, hidden items found, with the time left; a time attack shows neither, but its goal.</summary>
	[Theory, InlineData(MissionType.Collect, "0/99"), InlineData(MissionType.Gates, "0/2"), InlineData(MissionType.Discover, "0/3"), InlineData(MissionType.TimeAttack, null)]
	public void TheAdventurePanelShowsWhatTheMissionCounts(MissionType type, string completion)
	{
		var line = Scene.Race(gameMode: Mode.Adventure, setup: Scene.Mission(type));
		for (int i = 0; i < 2; i++) Scene.Gate(i, 1 + i, 0.5f);
		for (int i = 0; i < 3; i++) Scene.HiddenItem(4 + i, 0.5f, 10f);
		Scene.RaceHud();
		var hud = Scene.All<AdventureHUD>().Single();
		Scene.Frames(2);
		Assert.Equal((completion != null, completion != null), (hud.completion.gameObject.activeSelf, hud.countdown.gameObject.activeSelf));
		if (completion != null) Assert.Equal((completion, "01:30:00", "Best:  --:--:-- "), (hud.completion.text, hud.countdown.text, hud.bestlap.text));
		else Assert.Equal("Goal for 3 stars: 01:15:00", hud.bestlap.text);
		Scene.NoExceptions();
	}

	/// <summary>The time attack's goal is the most stars still in reach: the timeout less 15 s for three, less 5 s for two,
	/// the timeout for one.</summary>
	[Fact]
	public void TheTimeAttackGoalIsTheMostStarsStillInReach()
	{
		var line = Scene.Race(gameMode: Mode.Adventure, setup: Scene.Mission(MissionType.TimeAttack));
		line.Find<AdventureTracker>().timeout = 20f;
		Scene.RaceHud();
		var hud = Scene.All<AdventureHUD>().Single();
		var goals = new List<string>();
		Input.SetButton("Brake", true);
		Scene.Until(() => { Note(goals, Shown(hud.bestlap)); return Time.time > 22f; }, 800);
		Assert.Equal(new[] { "Goal for 3 stars: 00:05:00", "Goal for 2 stars: 00:15:00", "Goal for 1 star: 00:20:00" }, goals);
		Scene.NoExceptions();
	}

	/// <summary>When the time runs out the time left stays at zero and the panel says the time is up; a lap too late
	/// for a bonus shows none.</summary>
	[Fact]
	public void WhenTheTimeRunsOutTheAdventurePanelSaysSo()
	{
		var line = Scene.Race(gameMode: Mode.Adventure);
		line.Find<AdventureTracker>().timeout = 15f;
		Scene.RaceHud();
		var hud = Scene.All<AdventureHUD>().Single();
		int next = 1;
		Assert.True(Scene.Until(() => { next = Scene.Steer(line.controllers[0], next); return Shown(hud.startCountdown) == "Time's Up!"; }, 800));
		Scene.Frames(5);
		Assert.Equal(("00:00:00", "Time's Up!", "0"), (hud.countdown.text, Shown(hud.startCountdown), hud.bonus.text));
		Scene.NoExceptions();
	}
}
