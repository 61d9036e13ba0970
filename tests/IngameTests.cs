/*
 * Drives the in-game part of the game through its panels and checks the rules behind race results.
 * Scene helpers set up a race, and buttons are pressed with SendMessage("OnClick"). Frames are
 * then stepped so panels can slide, and assertions read PersistentData.Sing for the menu state,
 * players and scores. Shown and Click share one expectation: after twenty frames exactly one
 * IngameMenuPanel is on show. Racing builds on both to get past the intro or instructions and the
 * countdown. The later tests call the rule methods directly on fresh data: star ratings from
 * tracker counts or tour places, tour weights, and how finishing a level drops tracks and picks
 * the menu to return to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class IngameTests
{
	/// <summary>
	/// Shortcut to PersistentData.Sing, which the assertions read for menus, players, tracks and
	/// scores.
	/// </summary>
	static PersistentData Data => PersistentData.Sing;

	/// <summary>The one in-game panel on show (the one before has slid away and gone), standing for the current menu.</summary>
	static T Shown<T>() where T : IngameMenuPanel
	{
		// Assert.Single fails while the previous panel is still sliding out, which is why callers
		// step frames before calling this.
		var panel = Assert.Single(Scene.All<IngameMenuPanel>());
		// MenuType is tested with a bitwise AND, so a panel that covers several in-game menus
		// passes as long as one of its bits matches Data.IngameMenu.
		Assert.True((panel.MenuType & Data.IngameMenu) > 0);
		// Assert.IsType demands exactly T, not a subclass of it.
		return Assert.IsType<T>(panel);
	}

	/// <summary>A click on the named button under owner, then the frames a panel takes to slide (half a second).</summary>
	static void Click(Component owner, string name = null)
	{
		(name == null ? owner.gameObject : owner.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject).SendMessage("OnClick");
		// Callers assert straight after Click, so the next panel must have settled within these
		// twenty frames; a slower slide would leave two panels and make Shown fail.
		Scene.Frames(20);
	}

	/// <summary>
	/// Tests use this as the sign that the race has begun: it is false while the intro or
	/// instructions hold the race paused.
	/// </summary>
	static bool Driving(StartingLine line) => line.controllers[0].GetComponent<PlayerController>().enabled;

	/// <summary>The race entered from the menus, past its intro (or instructions) and countdown.</summary>
	static StartingLine Racing(Mode mode = Mode.QuickPlay, Action<PersistentData> setup = null)
	{
		// setup is handed to IngameRace to adjust the data; callers use it to seed tracks, players
		// and scores.
		Scene.IngameRace(mode, setup);
		var line = Scene.Find<StartingLine>();
		Scene.Frames(20);
		// Whichever panel is up, intro or instructions, continues through its child named
		// "button"; Single fails if more than one panel is present.
		Click(Scene.All<IngameMenuPanel>().Single(), "button");
		// Up to 150 frames are allowed for the countdown before the player's controller is
		// enabled.
		Assert.True(Scene.Until(() => Driving(line), 150));
		return line;
	}

	[Theory, InlineData(Mode.QuickPlay), InlineData(Mode.Adventure)]
	public void TheRaceWaitsPausedBehindTheIntroOrInstructionsUntilContinue(Mode mode)
	{
		Scene.IngameRace(mode);
		var line = Scene.Find<StartingLine>();
		// 150 frames is far more than Racing waits, showing that without a click the race stays
		// held.
		Scene.Frames(150);
		Assert.True(line.IsPaused);
		Assert.False(Driving(line));
		IngameMenuPanel panel;
		// Adventure shows the instructions with the collect text and pauses every HKBehaviour;
		// quick play shows the intro with its first intro camera and no vehicle camera yet.
		if (mode == Mode.Adventure)
		{
			panel = Shown<InstructionsMenu>();
			Assert.Equal(LocalisationUtility.GetLabel(LabelID.CollectInstructions), ((InstructionsMenu)panel).info.text);
			Assert.All(Scene.All<HKBehaviour>(), b => Assert.True(b.IsPaused));
		}
		else
		{
			panel = Shown<IntroMenu>();
			Assert.Equal("Intro Camera 1(Clone)", Assert.Single(Scene.All<IntroCamera>()).name);
			Assert.Empty(Scene.All<VehicleCameraController>());
		}
		// The selected UI object is a child of the panel, so gamepad input starts on its button.
		Assert.Equal(panel.gameObject, UICamera.selectedObject.transform.parent.gameObject);

		// One continue must clear the panel, the intro camera and the pause together; only then
		// does the countdown hand control to the player and bring up the vehicle cameras.
		Click(panel, "button");
		Assert.Equal(IngameMenus.Game, Data.IngameMenu);
		Assert.Empty(Scene.All<IngameMenuPanel>());
		Assert.Empty(Scene.All<IntroCamera>());
		Assert.False(line.IsPaused);
		Assert.True(Scene.Until(() => Driving(line), 150));
		Assert.NotEmpty(Scene.All<VehicleCameraController>());
		Scene.NoExceptions();
	}

	[Fact]
	public void ATrackWithNoIntroCameraStartsWithItsCamerasOn()
	{
		// Emptying the intro menu's camera list right after the race is set up makes the intro
		// skip itself: twenty frames later the menu is already Game with one vehicle camera on.
		Scene.IngameRace().menus.OfType<IntroMenu>().Single().introCameras.Clear();
		Scene.Frames(20);
		Assert.Equal(IngameMenus.Game, Data.IngameMenu);
		Assert.Single(Scene.All<VehicleCameraController>());
		Scene.NoExceptions();
	}

	/// <summary>
	/// The pause button is the owner itself, so Click with no name sends OnClick to its own
	/// GameObject.
	/// </summary>
	static void Pause() => Click(Scene.Find<PauseButton>());

	[Fact]
	public void PauseStopsEveryBehaviourParticleSoundAndAnimationAndResumePlaysThemAgain()
	{
		var line = Racing();
		// An animation, a particle system and an HKAudioController are added after the race has
		// started, so pause is shown to reach objects that were not in the loaded scene.
		var flag = Scene.Add<Animation>("Flag");
		flag.AddClip(new AnimationClip { length = 1f, wrapMode = WrapMode.Loop }, "Wave");
		flag.Play("Wave");
		var fountain = Scene.Add<ParticleSystem>("Fountain");
		fountain.Play();
		var tracker = line.Find<PositionTracker>();
		var bell = Scene.Add<HKAudioController>("Bell");
		Scene.Frames(10);
		// Only sources that are playing and looping are kept; a one-shot sound could stop by
		// itself and prove nothing about pause.
		var sounds = Scene.All<AudioSource>().Where(a => a.isPlaying && a.loop).ToList();
		Assert.NotEmpty(sounds);
		Assert.NotEmpty(Scene.All<Animator>());
		Pause();
		var menu = Shown<PauseMenu>();
		Assert.Equal(menu.resume, UICamera.selectedObject);
		var carAt = line.controllers[0].transform.position;
		// Car position, lap time and animation time taken right after pausing; thirty more frames
		// must leave all three unchanged.
		var still = (carAt, tracker.GetCurrentLapTime(0), flag["Wave"].time);
		Scene.Frames(30);
		Assert.All(Scene.All<HKBehaviour>(), b => Assert.True(b.IsPaused));
		Assert.All(sounds, a => Assert.False(a.isPlaying));
		Assert.All(Scene.All<Animator>(), a => Assert.False(a.enabled));
		Assert.False(fountain.isPlaying);
		Assert.Equal(still, (line.controllers[0].transform.position, tracker.GetCurrentLapTime(0), flag["Wave"].time));
		// A source added to the bell while paused; after resume the bell is asked to destroy it.
		bell.AddAudioSource(Scene.Add<AudioSource>("Ring"), VolumeType.FX);

		Click(menu, "resume");
		Assert.Equal(IngameMenus.Game, Data.IngameMenu);
		Assert.Empty(Scene.All<IngameMenuPanel>());
		Assert.DoesNotContain(Scene.All<HKBehaviour>(), b => b.IsPaused);
		Assert.All(sounds, a => Assert.True(a.isPlaying));
		Assert.All(Scene.All<Animator>(), a => Assert.True(a.enabled));
		Assert.True(fountain.isPlaying);
		// Both the animation time and the lap timer must have moved past the values held while
		// paused.
		Assert.True(flag["Wave"].time > still.Item3 && tracker.GetCurrentLapTime(0) > still.Item2);
		Assert.NotEqual(carAt, line.controllers[0].transform.position);
		bell.DestroyAudioSource(0);
		Scene.Frames(1);
		// A destroyed UnityEngine.Object converts to false, so this shows the bell controller
		// destroyed itself within one frame of losing source 0.
		Assert.False(bell);
		Scene.NoExceptions();
	}

	[Fact]
	public void InGameSettingsChangeTheThreeVolumesAndTheSteering()
	{
		Racing();
		Pause();
		Click(Shown<PauseMenu>(), "Settings");
		var settings = Shown<IngameSettingsPanel>();
		var player = Data.players[0];
		Assert.Equal(settings.gamePadButton.gameObject, UICamera.selectedObject);
		// All three sliders start at full volume.
		Assert.Equal((1f, 1f, 1f), (settings.fxVolumeSlider.sliderValue, settings.musicVolumeSlider.sliderValue, settings.uiVolumeSlider.sliderValue));
		// One fx left, two music left, two ui left, then one ui right: with each arrow stepping
		// 0.1 this gives fx 0.9, music 0.8 and ui 0.9.
		foreach (var arrow in new[] { "fxLeftArrow", "musicLeftArrow", "musicLeftArrow", "uiLeftArrow", "uiLeftArrow", "uiRightArrow" }) Click(settings, arrow);
		Assert.Equal((0.9f, 0.8f, 0.9f), (player.fxVolume, player.musicVolume, player.uiVolume));
		// With music at 0.8 the pause music source plays at 0.4, compared to four decimal places.
		Assert.Equal(0.4f, GameObject.Find("Pause Music").GetComponent<AudioSource>().volume, 4);

		// The gamepad button toggles the style from stick to tilt and back, and the label follows
		// the style.
		Click(settings, "gamePadButton");
		Assert.Equal(GamepadStyle.Tilt, player.gamepadStyle);
		Assert.Equal(LocalisationUtility.GetGamepadStyleName(GamepadStyle.Tilt, 8u), settings.gamePadLabel.text);
		Click(settings, "gamePadButton");
		Assert.Equal(GamepadStyle.Stick, player.gamepadStyle);
		Scene.NoExceptions();
	}

	[Fact]
	public void BackStepsThroughTheInGameHistoryAndGameHidesTheMenus()
	{
		Racing();
		var menus = Scene.Find<IngameMenuController>();
		Pause();
		Click(Shown<PauseMenu>(), "Settings");
		// backNav from settings returns to the pause menu.
		Click(menus, "backNav");
		Click(Shown<PauseMenu>(), "Quit");
		Shown<IngameConfirmMenu>();
		// The static Back takes the same step as backNav, here from the quit confirmation back to
		// pause.
		IngameMenuController.Back();
		Scene.Frames(20);
		Shown<PauseMenu>();
		// Pause is the start of the in-game history, so back leaves it on show and the UI camera
		// stays on.
		Click(menus, "backNav");
		Shown<PauseMenu>();
		Assert.True(menus.uiCamera.enabled);

		// Setting IngameMenu to Game directly, with no click, is enough to hide every panel and
		// turn off both the camera and its UICamera within twenty frames.
		Data.IngameMenu = IngameMenus.Game;
		Scene.Frames(20);
		Assert.Empty(Scene.All<IngameMenuPanel>());
		Assert.False(menus.uiCamera.enabled || menus.uiCamera.GetComponent<UICamera>().enabled);
		Scene.NoExceptions();
	}

	[Theory]
	[InlineData(Mode.QuickPlay, Menus.TrackSelect, LabelID.RaceReturnConfirmMessage)]
	[InlineData(Mode.Tournament, Menus.VehicleSelect, LabelID.TournamentReturnConfirmMessage)]
	[InlineData(Mode.Adventure, Menus.MissionSelect, LabelID.AdventureReturnConfirmMessage)]
	public void QuitAsksThenResetsTheRaceAndGoesBackToTheModesMenu(Mode mode, Menus back, LabelID message)
	{
		// Every player's tour placeholders are seeded with id + 1, so the reset to zero after
		// quitting is visible.
		Racing(mode, d => d.players.ForEach(p => p.tourPlaceholder = p.tourPlaceholderLastRace = p.id + 1));
		Pause();
		Click(Shown<PauseMenu>(), "Quit");
		var confirm = Shown<IngameConfirmMenu>();
		// The confirm message depends on the mode, and cancel rather than confirm is selected
		// first.
		Assert.Equal((LocalisationUtility.GetLabel(message), confirm.cancel), (confirm.info.text, UICamera.selectedObject));
		Click(confirm, "cancel");
		Click(Shown<PauseMenu>(), "Quit");
		Click(Shown<IngameConfirmMenu>(), "confirm");
		// Confirming loads the Menu scene once and lands on the menu the mode came from: track,
		// vehicle or mission select.
		Assert.Equal((back, "Menu", 1), (Data.Menu, Application.loadedLevelName, Application.levelLoadCount));
		Assert.All(Data.players, p => Assert.Equal((0, 0, 0), (p.position, p.tourPlaceholder, p.tourPlaceholderLastRace)));
		Assert.Empty(Scene.All<StartingLine>());
		Scene.NoExceptions();
	}

	[Fact]
	public void RaceResultsListTheTenRacersAndQuickPlayGoesBackToTrackSelect()
	{
		Racing();
		Scene.FinishRace();
		Assert.Equal(IngameMenus.RaceResults, Data.IngameMenu);
		var results = Shown<ResultsPanel>();
		Assert.Equal(results.continueButton.gameObject, UICamera.selectedObject);
		var rows = results.GetComponentsInChildren<PlayerResult>();
		// Rows come in player id order 0 to 9, while the positions 1 to 10 are spread across the
		// players in race order.
		Assert.Equal(Enumerable.Range(0, 10), rows.Select(r => r.playerId));
		Assert.Equal(Enumerable.Range(1, 10), Data.players.Select(p => p.position).OrderBy(p => p));
		string best = LocalisationUtility.GetLabel(LabelID.Best), lap = LocalisationUtility.GetLabel(LabelID.Lap), total = LocalisationUtility.GetLabel(LabelID.Total);
		foreach (var row in rows)
		{
			var p = Data.players[row.playerId];
			var times = p.lapInfo["Track 01"];
			Assert.True(times.totalTimeLastRace > 0f);
			Assert.Equal(p.position.Ordinal(), row.position.text);
			// Humans show the Player label and a trailing space; AI players show their character's
			// name.
			Assert.Equal(p.type == PlayerType.Human ? LocalisationUtility.GetLabel(LabelID.Player) + " " : LocalisationUtility.GetCharacterName(p.Character), row.player.text);
			// The info text is a leading space, then the best lap and total time of the last race
			// on Track 01, each formatted by GetLapString.
			Assert.Equal(" " + best + " " + lap + ": " + TimeSpan.FromSeconds(times.bestLapLastRace).GetLapString() + " " + total + ": " +
				TimeSpan.FromSeconds(times.totalTimeLastRace).GetLapString(), row.info.text);
			Assert.Equal("Head " + p.Character + "(Clone)", row.avatar.name);
		}
		Click(results, "continueButton");
		Assert.Equal((Menus.TrackSelect, "Menu", 1), (Data.Menu, Application.loadedLevelName, Application.levelLoadCount));
		Assert.True(MenuController.didCompleteTrack);
		Scene.NoExceptions();
	}

	/// <summary>Drives the human round the laps as a player would (the stick towards the next node of the path) until
	/// the results show.</summary>
	[Fact]
	public void ATourGoesThroughEachRacesResultsToTheNextTrackAndEndsAtTheMenuWithItsStarsKept()
	{
		// The tour's four tracks as TourSelect lists them; each race's scene is loaded anew with the data kept.
		var tracks = Enumerable.Range(1, 4).Select(n => new Track { name = "Track 0" + n, trackNumber = n, tour = 1, mode = VehicleMode.Land }).ToList();
		// players is null on the first race, when only tour 1's score of 1 is seeded; later races
		// put that list back so positions and points carry over.
		List<PlayerData> players = null;
		for (int race = 1; race <= 4; race++)
		{
			var line = Racing(Mode.Tournament, d => { d.selectedTracks = tracks; if (players != null) d.players = players; else d.players[0].tourScores[1] = 1; });
			players = Data.players;
			Assert.Equal("Track 0" + race, Data.CurrentTrack.name);
			// Scene.Drive plays the human round the laps; a win in first place is asserted next.
			Scene.Drive(line);
			Assert.Equal((IngameMenus.RaceResults, 1), (Data.IngameMenu, players[0].position));
			Click(Shown<ResultsPanel>(), "continueButton");

			// Races 1 to 3 lead to the tour standings, the fourth to the final results.
			Assert.Equal(race < 4 ? IngameMenus.TourResults : IngameMenus.FinalResults, Data.IngameMenu);
			var standings = Shown<ResultsPanel>().GetComponentsInChildren<PlayerResult>();
			Assert.All(standings, r => Assert.Equal(players[r.playerId].TourPosition.Ordinal(), r.position.text));
			// Each win adds 12 points, so the leader's total after race n is 12 × n, for example
			// 36 after the third race.
			Assert.Equal("  " + LocalisationUtility.GetLabel(LabelID.ThisRound) + ": +12  " + LocalisationUtility.GetLabel(LabelID.TotalPoints) + ": " + 12 * race, standings[0].info.text);
			// After the fourth race the loop stops at the final results instead of going back to
			// vehicle select.
			if (race == 4) break;
			Click(Shown<ResultsPanel>(), "continueButton");
			Assert.Equal((Menus.VehicleSelect, "Menu", 1), (Data.Menu, Application.loadedLevelName, Application.levelLoadCount));
			Assert.Equal(race + 1, Data.CurrentTrack.trackNumber);
			// The saved tour score stays at the seeded 1 until the tour is over.
			Assert.Equal(1, players[0].tourScores[1]);
		}
		Click(Shown<ResultsPanel>(), "continueButton");
		var stars = Shown<StarResults>();
		Assert.Equal(3, stars.GetComponentsInChildren<UISprite>().Count(s => s.name == "Star(Clone)"));
		Assert.Equal(LocalisationUtility.GetLabel(LabelID.WellDone), stars.header.text);
		Click(stars, "continueButton");
		Assert.Equal((Menus.ModeSelect, "Menu", 1), (Data.Menu, Application.loadedLevelName, Application.levelLoadCount));
		// Winning all four races gives three stars, which replace the old score of 1.
		Assert.Equal(3, players[0].tourScores[1]);
		// tracks is the same list object the data was given, so emptiness shows each track was
		// removed from it once raced.
		Assert.Empty(tracks);
		Scene.NoExceptions();
	}

	[Theory, InlineData(false, 3, LabelID.WellDone), InlineData(true, 0, LabelID.BetterLuck)]
	public void AMissionShowsItsStarsKeepsTheBestAndGoesBackToMissionSelect(bool timedOut, int stars, LabelID header)
	{
		// Mission score 0 is seeded with 1, so both a better result replacing it and a worse one
		// leaving it can be seen.
		var line = Racing(Mode.Adventure, d => d.players[0].missionScores[0] = 1);
		if (timedOut)
		{
			// A one-second timeout ends the mission by timing out; up to 200 frames are allowed
			// for the menu to leave Game.
			line.Find<AdventureTracker>().timeout = 1f;
			Scene.Until(() => Data.IngameMenu != IngameMenus.Game, 200);
		}
		else Scene.FinishRace();
		Scene.Frames(20);
		Assert.Equal(IngameMenus.MissionResults, Data.IngameMenu);
		var panel = Shown<StarResults>();
		Assert.Equal(stars, panel.GetComponentsInChildren<UISprite>().Count(s => s.name == "Star(Clone)"));
		Assert.Equal(LocalisationUtility.GetLabel(header), panel.header.text);
		// Three stars give the StarsEarned format filled with 3 and the Stars label; none gives
		// the NoStars label. Trim drops padding around the text.
		Assert.Equal(stars > 0 ? string.Format(LocalisationUtility.GetLabel(LabelID.StarsEarned), 3, LocalisationUtility.GetLabel(LabelID.Stars))
			: LocalisationUtility.GetLabel(LabelID.NoStars), panel.info.text.Trim());
		Click(panel, "continueButton");
		Assert.Equal((Menus.MissionSelect, "Menu", 1), (Data.Menu, Application.loadedLevelName, Application.levelLoadCount));
		// Max(1, stars): 3 replaces the seeded 1, while 0 leaves it at 1.
		Assert.Equal(Math.Max(1, stars), Data.players[0].missionScores[0]);
		Scene.NoExceptions();
	}

	/// <summary>Rule tests: the saved data, awake, in the mode, with one track of the mission type.</summary>
	static PersistentData Rules(Mode mode, MissionType mission = MissionType.None)
	{
		Scene.Fresh();
		var data = Scene.Data();
		data.Mode = mode;
		// One track, named as the first adventure, carries the mission type the star rules read.
		data.selectedTracks = new List<Track> { new Track { name = "Adventure 01", trackNumber = 1, missionType = mission } };
		return data;
	}

	[Theory]
	[InlineData(MissionType.Collect, 4, 3, 2), InlineData(MissionType.Gates, 10, 6, 0), InlineData(MissionType.Discover, 8, 4, 1)]
	[InlineData(MissionType.TimeAttack, 17, 10, 2), InlineData(MissionType.None, 1, 1, 0)]
	public void AMissionsStarsFollowItsResult(MissionType mission, int of, int got, int stars)
	{
		// Each row gives a target count, the count reached and the stars expected: collect 3 of 4
		// gives 2, gates 6 of 10 gives 0, discover 4 of 8 gives 1.
		Rules(Mode.Adventure, mission);
		var trackers = Scene.Object("Trackers", typeof(PositionTracker), typeof(AdventureTracker));
		var tracker = trackers.GetComponent<AdventureTracker>();
		// Both trackers are disabled so their own updates cannot change the values set below.
		trackers.GetComponent<PositionTracker>().enabled = tracker.enabled = false;
		// The same two numbers fill all three kinds of count, so only the mission type decides
		// which one the rating reads.
		tracker.collectTarget = of; tracker.itemsCollected = got;
		tracker.gates = new Gate[of].ToList(); tracker.gatesEntered = got;
		tracker.hiddenItems = new HiddenItem[of].ToList(); tracker.itemsFound = got;
		// For time attack the target is the timeout and the timer runs for got × 30 frames: 300
		// frames against a timeout of 17 gives 2 stars.
		if (mission == MissionType.TimeAttack)
		{
			tracker.timeout = of;
			tracker.timer.Start();
			Scene.Frames(got * 30);
		}
		Assert.Equal(stars, UnlockUtility.DetermineStarRating());
	}

	/// <summary>Tour standings with player 0 (and player 1, when second > 0) human at the given places.</summary>
	static PersistentData Tour(int place, int second = 0)
	{
		var data = Rules(Mode.Tournament);
		// order starts with the AI ids, 1 to 9, or 2 to 9 when player 1 is also human. Humans are
		// inserted lowest place first, so a later insert does not shift an earlier one. For
		// Tour(7, 2), player 1 goes in at index 1, then player 0 at index 6.
		var order = Enumerable.Range(second > 0 ? 2 : 1, second > 0 ? 8 : 9).ToList();
		foreach (var (id, at) in new[] { (0, place), (1, second) }.Where(h => h.Item2 > 0).OrderBy(h => h.Item2)) order.Insert(at - 1, id);
		// The player at order[k] gets tourPlaceholder k, so the placeholder is the zero-based tour
		// place.
		for (int k = 0; k < 10; k++) data.players[order[k]].tourPlaceholder = k;
		// Player 1 is set back to AI when no second place is given.
		data.players[1].type = second > 0 ? PlayerType.Human : PlayerType.AI;
		return data;
	}

	[Theory]
	[InlineData(1, 0, 3, 3), InlineData(2, 0, 2, 2), InlineData(3, 0, 1, 1), InlineData(4, 0, 0, 0), InlineData(7, 2, 2, 0)]
	public void ATourPlaceGivesStarsToTheBestHumanAndPlacesGiveTourPoints(int place, int second, int stars, int points)
	{
		Tour(place, second);
		Assert.Equal(stars, UnlockUtility.DetermineStarRating());
		Assert.Equal(points, GameUtility.GetTourWeight(place));
	}

	[Theory, InlineData(0, 2), InlineData(3, 3)]
	public void EachTourTrackIsDroppedAndTheLastKeepsTheTourBestStars(int before, int after)
	{
		var data = Tour(2);
		// Two tracks remain: 3 on land, then 4 on water.
		data.selectedTracks = new[] { (3, VehicleMode.Land), (4, VehicleMode.Water) }.Select(t => new Track { name = "Track 0" + t.Item1, trackNumber = t.Item1, tour = 1, mode = t.Item2 }).ToList();
		data.players[0].tourScores[1] = before;
		Scene.MenusLeadToRace(Mode.Tournament);
		// Finishing track 3 drops it, leaving track 4 current with water as the vehicle mode and
		// the tour score untouched.
		GameUtility.FinishLevelAndGoBackToMenu(Menus.VehicleSelect);
		Assert.Equal((Menus.VehicleSelect, VehicleMode.Water, 4, before), (data.Menu, data.VehicleMode, data.CurrentTrack.trackNumber, data.players[0].tourScores[1]));
		Scene.MenusLeadToRace(Mode.Tournament);
		// Finishing the last track empties the list and stores the tour stars, 2 for second place,
		// unless the saved score is higher: 0 becomes 2, and 3 stays 3.
		GameUtility.FinishLevelAndGoBackToMenu(Menus.ModeSelect);
		Assert.Equal((Menus.ModeSelect, 0, after), (data.Menu, data.selectedTracks.Count, data.players[0].tourScores[1]));
		// By the next frame Menu has been loaded twice, once for each finish.
		Scene.Frames(1);
		Assert.Equal(("Menu", 2), (Application.loadedLevelName, Application.levelLoadCount));
	}

	[Fact]
	public void GoingBackToAMenuNotInTheHistoryGivesUpWithoutLoading()
	{
		var data = Rules(Mode.QuickPlay);
		// The menus lead to an adventure race, whose history holds no track select, so asking for
		// it leaves the menu at MainMenu and loads nothing.
		Scene.MenusLeadToRace(Mode.Adventure);
		GameUtility.FinishLevelAndGoBackToMenu(Menus.TrackSelect);
		Scene.Frames(1);
		Assert.Equal((Menus.MainMenu, 0), (data.Menu, Application.levelLoadCount));
	}
}
