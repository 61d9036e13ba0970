// The in-game menus of a race scene: a UI root (away from the track) holding IngameMenuController with every in-game
// panel as a prefab, wired as each panel reads it (the menu scene's Make/Fill/Button), a pause button and the pause
// music; plus what the menus leave behind on their way to a race: their history, the LoadScreen, the in-game menu.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	/// <summary>The menus a player passes through to start a race of each mode, oldest first.</summary>
	static readonly Dictionary<Mode, Menus[]> MenusToRace = new Dictionary<Mode, Menus[]> {
		{ Mode.QuickPlay, new[] { Menus.MainMenu, Menus.ModeSelect, Menus.PlayerSelect, Menus.TrackSelect, Menus.VehicleSelect } },
		{ Mode.Tournament, new[] { Menus.MainMenu, Menus.ModeSelect, Menus.PlayerSelect, Menus.TourSelect, Menus.VehicleSelect } },
		{ Mode.Adventure, new[] { Menus.MainMenu, Menus.ModeSelect, Menus.MissionSelect, Menus.VehicleSelect } } };

	/// <summary>MenuController's history as the menus leave it when a race of the mode starts (Game loads the track
	/// before it is pushed); Menu is Game.</summary>
	public static void MenusLeadToRace(Mode mode)
	{
		MenuController.MenuHistory.Clear();
		foreach (var menu in MenusToRace[mode]) MenuController.MenuHistory.Push(menu);
		PersistentData.Sing.Menu = Menus.Game;
	}

	/// <summary>
	/// A race (Race and RaceHud) started from the menus: their history leads to Game, the in-game menu is Intro
	/// (Instructions in adventure) as MenuController sets it, the LoadScreen is kept from the menus, and the scene holds
	/// its in-game menus. setup may change the players' data before the race wakes. Everything starts on the next frame.
	/// </summary>
	public static IngameMenuController IngameRace(Mode mode = Mode.QuickPlay, Action<PersistentData> setup = null)
	{
		Race(gameMode: mode, setup: d => { d.IngameMenu = mode == Mode.Adventure ? IngameMenus.Instructions : IngameMenus.Intro; setup?.Invoke(d); });
		RaceHud();
		MenusLeadToRace(mode);
		var load = Fill(Add<LoadScreen>("LoadScreen"));
		load.cam = Add<Camera>("cam", load.transform);
		load.cam.gameObject.SetActive(false);

		var ui = new GameObject("Ingame UI");
		ui.SetActive(false);
		ui.transform.position = Vector3.up * 1000f;
		Make<PauseButton>(ui.transform, "Pause Button", null);
		Add<AudioSource>("Pause Music", ui.transform).gameObject.AddComponent<VolumeController>().volumeType = VolumeType.Overlay;
		var menus = Make<IngameMenuController>(ui.transform, "Ingame Menus", c => (c.uiCamera = Add<Camera>("Camera", c.transform)).gameObject.AddComponent<UICamera>(), "backNav=NavBack");
		menus.navigateForward = menus.navigateBackward = AudioClip.Create("Navigate", 4410, 1, 44100, false);
		menus.menus = new List<IngameMenuPanel> {
			Make<IntroMenu>(null, "Intro", p => p.introCameras = Enumerable.Range(1, 16).Select(i => Make<IntroCamera>(null, "Intro Camera " + i, c => c.gameObject.AddComponent<Camera>())).ToList(), "button=Continue"),
			Make<InstructionsMenu>(null, "Instructions", null, "button=Continue"),
			Make<PauseMenu>(null, "Pause", null, "resume=UnPause", "Settings=LoadSettingsMenu", "Quit=LoadMainMenu"),
			Make<IngameSettingsPanel>(null, "Settings", null, "gamePadButton=OnGamePadToggle", "fxLeftArrow=LessFX", "fxRightArrow=MoreFX",
				"musicLeftArrow=LessMusic", "musicRightArrow=MoreMusic", "uiLeftArrow=LessUI", "uiRightArrow=MoreUI"),
			Make<IngameConfirmMenu>(null, "Confirm", null, "cancel=Cancel", "confirm=Confirm"),
			Make<ResultsPanel>(null, "Results", p => p.resultPrefab = Make<PlayerResult>(null, "Result", null), "continueButton=Continue"),
			Make<StarResults>(null, "Stars", p => p.starPrefab = Make<UISprite>(null, "Star", null), "continueButton=Continue"),
		};
		ui.SetActive(true);
		return menus;
	}
}
