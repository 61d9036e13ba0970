/*
 * Drives the front-end menu scene. Start builds it with a chosen first menu, coin credit, mode and
 * number of humans, then steps twenty frames so the first panel settles. Buttons are pressed by
 * sending OnClick or OnHover, and Shown checks Data.Menu and that a single MenuPanel remains. The
 * tests walk from the main menu through mode, player, tour, track, mission and vehicle selection
 * into a race scene. They also cover settings, sign-in, purchases with and without credit, menu
 * history and the layout of the character grid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Shortcut to PersistentData.Sing, which the assertions read for menus, players and purchases.
	/// </summary>
	static PersistentData Data { get { return PersistentData.Sing; } }

	/// <summary>The menu scene with `humans` human players, run until MenuController has shown `menu`.</summary>
	static MenuController Start(Menus menu = Menus.MainMenu, uint credit = 0, Mode mode = Mode.QuickPlay, int humans = 1)
	{
		Scene.Fresh();
		var controller = Scene.MenuScene(menu, credit, mode);
		// Players with id below humans become human and the rest AI; this is set after the scene
		// is built and before any frame runs.
		Data.players.ForEach(p => p.type = p.id < humans ? PlayerType.Human : PlayerType.AI);
		Scene.Frames(20);
		return controller;
	}

	/// <summary>The one panel on show (the one before has slid away), which must stand for `menu`.</summary>
	static MenuPanel Shown(Menus menu)
	{
		// Data.Menu must equal menu exactly, while the panel only needs one MenuType bit in common
		// with it.
		Assert.Equal(menu, Data.Menu);
		var panel = Assert.Single(Scene.All<MenuPanel>());
		Assert.True((panel.MenuType & menu) > 0);
		return panel;
	}

	static GameObject Child(Component owner, string name)
	{
		// Inactive children are searched too, and First throws if no object has the name.
		return owner.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
	}

	/// <summary>A click on the button, then the frames its effects take (a panel slides in half a second).</summary>
	static void Click(GameObject button)
	{
		button.SendMessage("OnClick");
		Scene.Frames(20);
	}

	static void Click(Component owner, string name = null) { Click(name == null ? owner.gameObject : Child(owner, name)); }

	static string Label(LabelID id) { return LocalisationUtility.GetLabel(id); }

	[Fact]
	public void MainMenuChoosesThePlayersAndOpensModeSelectOrSettings()
	{
		var controller = Start();
		var main = (MainMenu)Shown(Menus.MainMenu);
		Assert.Equal(Label(LabelID.MainMenuMenuTitle), controller.title.text);
		Assert.Equal(Label(LabelID.TwoPlayers), main.multiplayerLabel.text);
		Assert.Same(main.singlePlayer, UICamera.selectedObject);
		// The count wraps through two, three and four players: three right clicks from two go 3,
		// 4, 2, and left from two gives four.
		Click(main.rightArrow);
		Assert.Equal(Label(LabelID.ThreePlayers), main.multiplayerLabel.text);
		Click(main.rightArrow);
		Click(main.rightArrow);
		Assert.Equal(Label(LabelID.TwoPlayers), main.multiplayerLabel.text);
		Click(main.leftArrow);
		Assert.Equal(Label(LabelID.FourPlayers), main.multiplayerLabel.text);

		// With four chosen, multiplayer makes four humans, the mode panel rests at the origin, and
		// the main menu background fades out while the wallpaper shows.
		Click(main.multiPlayer);
		Assert.Equal(Vector3.zero, Shown(Menus.ModeSelect).transform.localPosition);
		Assert.Equal(new[] { 0f, 1f }, new[] { controller.mainMenuBackground.alpha, controller.wallpaper.alpha });
		Assert.Equal(4, Data.HumanPlayers.Count);

		Click(controller.backNav);
		main = (MainMenu)Shown(Menus.MainMenu);
		Click(main.singlePlayer);
		Shown(Menus.ModeSelect);
		// Single player leaves only player 0 human.
		Assert.Equal(new[] { 0 }, Data.HumanPlayers.Select(p => p.id));

		Click(controller.backNav);
		Click(Shown(Menus.MainMenu), "Settings");
		Shown(Menus.Settings);
		Scene.NoExceptions();
	}

	[Theory]
	[InlineData("Quick Play", Mode.QuickPlay, Menus.PlayerSelect)]
	[InlineData("Tournament", Mode.Tournament, Menus.PlayerSelect)]
	[InlineData("Adventure", Mode.Adventure, Menus.MissionSelect)]
	[InlineData("Settings", Mode.QuickPlay, Menus.Settings)]
	public void ModeSelectSetsTheModeAndOpensItsMenu(string button, Mode mode, Menus next)
	{
		Start(Menus.ModeSelect);
		var modes = Shown(Menus.ModeSelect);
		// Quick Play is selected on arrival whichever button is clicked next.
		Assert.Same(Child(modes, "Quick Play"), UICamera.selectedObject);
		Click(modes, button);
		Shown(next);
		// The Settings row expects QuickPlay because that is the mode Start set.
		Assert.Equal(mode, Data.Mode);
		Scene.NoExceptions();
	}

	[Fact]
	public void AnUnknownModeButtonIsRefused()
	{
		Start(Menus.ModeSelect);
		var button = Child(Shown(Menus.ModeSelect), "Tournament");
		// Renaming the button alone makes it unknown, so the mode is taken from the button's name;
		// the refusal is logged as an InvalidOperationException and the panel stays.
		button.name = "Time Trial";
		Click(button);
		Assert.Contains("Exception: InvalidOperationException: Time Trial is not a valid mode selection", Scene.Log);
		Shown(Menus.ModeSelect);
	}

	[Theory]
	[InlineData(Mode.QuickPlay, Menus.TrackSelect)]
	[InlineData(Mode.Tournament, Menus.TourSelect)]
	public void PlayerSelectTakesACharacterAndCostumeThenGoesOnForTheMode(Mode mode, Menus next)
	{
		Start(Menus.PlayerSelect, mode: mode);
		var select = (PlayerSelect)Shown(Menus.PlayerSelect);
		var display = Scene.Find<CharacterCostumeSelection>();
		// Picking a character moves that player's display to costume choice; two right arrows then
		// store costume index 2.
		Click(Scene.All<CharacterOption>().Single(o => o.character == Character.Keroppi));
		Assert.Equal(Character.Keroppi, Data.players[0].playerCharacter);
		Assert.Equal(ModelDisplay.MenuState.MaterialSelect, display.state);
		Click(display.rightArrow);
		Click(display.rightArrow);
		Assert.Equal(2, Data.players[0].avatarMaterials[Character.Keroppi]);
		Assert.StartsWith("Costume 5", display.modelContainer.GetComponentInChildren<Renderer>().material.name);
		Assert.Equal(LocalisationUtility.GetCharacterName(Character.Keroppi), display.playerLabel.text);

		// Continue goes on by mode, to track select for quick play and tour select for a tour, and
		// logs an event naming the character.
		Click(select.continueMessage);
		Shown(next);
		Assert.Contains("Log: Flurry: event Character selected: Keroppi", Scene.Log);
		Scene.NoExceptions();
	}

	[Fact]
	public void EachPlayerKeepsTheirOwnSelection()
	{
		Start(Menus.PlayerSelect, humans: 2);
		var options = Scene.All<CharacterOption>().ToDictionary(o => o.character, o => o.GetComponent<MultiInputButton>());
		var displays = Scene.All<CharacterCostumeSelection>().OrderBy(d => d.player).ToList();
		// At first each player's selection is the option of their current character.
		Assert.Same(options[Data.players[0].playerCharacter], MultiInputController.selected[0]);
		Assert.Same(options[Data.players[1].playerCharacter], MultiInputController.selected[1]);

		// A hover moves only player 0's selection; player 1's stays where it was.
		options[Character.Cinnamoroll].SendMessage("OnHover", true);
		Assert.Same(options[Character.Cinnamoroll], MultiInputController.selected[0]);
		Assert.Same(options[Character.Keroppi], MultiInputController.selected[1]);

		// Return held for one frame confirms for player 0 only: the character is set and their
		// display moves to costume choice while player 1's stays on model choice.
		Input.SetKey(KeyCode.Return, true);
		Scene.Frames(1);
		Input.SetKey(KeyCode.Return, false);
		Assert.Equal(Character.Cinnamoroll, Data.players[0].playerCharacter);
		Assert.Equal(ModelDisplay.MenuState.MaterialSelect, displays[0].state);
		Assert.Equal(ModelDisplay.MenuState.ModelSelect, displays[1].state);
		Assert.Same(options[Character.Cinnamoroll], MultiInputController.selected[0]);

		// Continue completes player 0, but the panel stays because player 1 has not finished.
		Click(Scene.Find<PlayerSelect>().continueMessage);
		Assert.Equal(ModelDisplay.MenuState.Complete, displays[0].state);
		Shown(Menus.PlayerSelect);
		Scene.NoExceptions();
	}

	[Fact]
	public void ATourFillsItsFourTracksAndConfirmGoesToVehicleSelect()
	{
		// With 1000 coins the tour starts on tracks 1 to 4; choosing tour two gives tracks 5 to 8
		// and puts track 5's name on the first label.
		Start(Menus.TourSelect, credit: 1000, mode: Mode.Tournament);
		Assert.Equal(new[] { "Track 01", "Track 02", "Track 03", "Track 04" }, Data.selectedTracks.Select(t => t.name));
		Click(Scene.All<TourOption>().Single(t => t.tour == Tour.Two));
		Assert.Equal(new[] { 5, 6, 7, 8 }, Data.selectedTracks.Select(t => t.trackNumber));
		Assert.Equal(LocalisationUtility.GetTrackName(5), ((TourSelect)Shown(Menus.TourSelect)).track1.text);

		Click(Scene.All<TourOption>().Single(t => t.tour == Tour.Three));
		// Tour three offers a purchase instead; denying it keeps tour two, whose tracks vehicle
		// select then receives.
		Assert.Equal(string.Format(Label(LabelID.TourPurchase), 3, 650), ((PurchaseMenu)Shown(Menus.PurchaseConfirmation)).infoLabel.text);
		Click(Scene.Find<PurchaseMenu>(), "Deny");
		Assert.Equal(Tour.Two, Data.Tour);
		Click(((TourSelect)Shown(Menus.TourSelect)).confirm);
		Shown(Menus.VehicleSelect);
		Assert.Equal(new[] { "Track 05", "Track 06", "Track 07", "Track 08" }, Data.selectedTracks.Select(t => t.name));
		Scene.NoExceptions();
	}

	[Fact]
	public void AQuickRaceRunsFromTheMainMenuToTheStartOfTheRace()
	{
		var controller = Start();
		Click(Scene.Find<MainMenu>().singlePlayer);
		Click(Scene.Find<ModeSelect>(), "Quick Play");
		Click(Scene.All<CharacterOption>().Single(o => o.character == Character.BadtzMaru));
		Click(Scene.Find<PlayerSelect>().continueMessage);
		// Hovering the first track for 15 frames, then leaving it for 30, leaves its preview
		// sprite TP1 showing at alpha 0.5.
		var track = Scene.All<TrackButton>().Single(t => t.trackNum == 0);
		track.SendMessage("OnHover", true);
		Scene.Frames(15);
		track.SendMessage("OnHover", false);
		Scene.Frames(30);
		Assert.Equal(("TP1", 0.5f), (controller.trackPreview.spriteName, (float)System.Math.Round(controller.trackPreview.alpha, 1)));
		// Clicking track index 1 selects only Track 02 and sets water as the vehicle mode.
		Click(Scene.All<TrackButton>().Single(t => t.trackNum == 1));

		Shown(Menus.VehicleSelect);
		Assert.Equal(("Track 02", VehicleMode.Water), (Assert.Single(Data.selectedTracks).name, Data.VehicleMode));
		var display = Scene.Find<CharacterVehicleSelection>();
		var designs = Scene.All<VehicleOption>();
		// Designs after Sporty are locked.
		Assert.Equal(designs.Select(o => o.vehicle > VehicleDesign.Sporty), designs.Select(o => o.locked));
		Click(designs.Single(o => o.vehicle == VehicleDesign.Sporty));
		Click(display.rightArrow);
		Assert.Equal(VehicleDesign.Sporty, Data.players[0].playerVehicles[VehicleMode.Water]);
		Assert.Equal(1, Data.players[0].VehicleMaterialIndices[VehicleDesign.Sporty]);
		Assert.StartsWith("Paint " + (33 + 3 + 1), display.modelContainer.GetComponentInChildren<Renderer>().material.name);

		var loading = Scene.Find<LoadScreen>().cam.gameObject;
		// Continue is sent without Click's frames so the state before loading can be seen: menu
		// Game, intro up and loading camera on. Two frames later Track 02 is loaded, the menu
		// controller is destroyed and the loading camera is off.
		Child(display, "Continue").SendMessage("OnClick");
		Assert.Equal(Menus.Game, Data.Menu);
		Assert.Equal(IngameMenus.Intro, Data.IngameMenu);
		Assert.True(loading.activeSelf);
		Scene.Frames(2);
		Assert.Equal("Track 02", Application.loadedLevelName);
		Assert.False(controller);
		Assert.False(loading.activeSelf);
		Assert.Equal(Character.BadtzMaru, Data.players[0].Character);
		Scene.NoExceptions();
	}

	[Fact]
	public void MissionSelectPagesShowsAMissionAndStartsItsAdventure()
	{
		var controller = Start(Menus.MissionSelect, mode: Mode.Adventure);
		var select = (MissionSelect)Shown(Menus.MissionSelect);
		var missions = Scene.All<MissionOption>().OrderBy(m => m.mission).ToList();
		// Twenty mission options; the title starts on the collect type and the first page has no
		// up button.
		Assert.Equal(20, missions.Count);
		Assert.Equal(LocalisationUtility.GetAdventureTypeName(MissionType.Collect), select.title.text);
		Assert.False(select.upButton.activeSelf);
		var top = select.anchor.transform.localPosition;
		Click(select.downButton);
		Click(select.downButton);
		// Each page moves the anchor 720 up in y: two downs give +1440 and one up returns to +720,
		// with both buttons shown mid-list.
		Assert.Equal(top.y + 2 * 720, select.anchor.transform.localPosition.y, 3);
		Click(select.upButton);
		Assert.Equal(top.y + 720, select.anchor.transform.localPosition.y, 3);
		Assert.True(select.upButton.activeSelf && select.downButton.activeSelf);

		// A score of 2 set before the hover shows as two full stars and one empty; mission 2 is
		// time attack with preview TP3.
		Data.players[0].missionScores[2] = 2;
		missions[2].SendMessage("OnHover", true);
		Assert.Equal(new[] { "star", "star", "starEmpty" }, select.stars.Select(s => s.spriteName));
		Assert.Equal(LocalisationUtility.GetAdventureTypeName(MissionType.TimeAttack), select.title.text);
		Assert.Equal(LocalisationUtility.GetAdventureDescription(MissionType.TimeAttack), select.info.text);
		Assert.Equal("TP3", controller.trackPreview.spriteName);

		// Mission 7 costs coins the player lacks; after Deny the options are looked up again
		// before mission 2 is clicked.
		Click(missions[7]);
		Shown(Menus.NotEnoughCoins);
		Click(Scene.Find<PurchaseMenu>(), "Deny");
		missions = Scene.All<MissionOption>().OrderBy(m => m.mission).ToList();
		Click(missions[2]);
		Assert.Equal("Adventure 03", Data.CurrentTrack.name);
		Assert.Equal(Character.BadtzMaru, Data.players[0].adventureCharacter);
		// Mission score 1 is set before confirming; back then returns with mission 2 still current
		// and its button selected.
		Data.players[0].missionScores[1] = 1;
		Click(Shown(Menus.MissionSelect), "Confirm");
		Click(controller.backNav);
		Assert.Equal("Adventure 03", Data.CurrentTrack.name);
		Assert.Same(Scene.All<MissionOption>().Single(m => m.mission == 2).buttonKeys.gameObject, UICamera.selectedObject);
		Click(Shown(Menus.MissionSelect), "Confirm");
		Shown(Menus.VehicleSelect);
		// This mission uses air vehicles, and continuing loads its scene straight to the
		// instructions.
		Assert.Equal(VehicleMode.Air, Data.VehicleMode);
		Click(Scene.Find<CharacterVehicleSelection>(), "Continue");
		Assert.Equal(IngameMenus.Instructions, Data.IngameMenu);
		Assert.Equal("Adventure 03", Application.loadedLevelName);
		Scene.NoExceptions();
	}

	[Fact]
	public void SettingsChangeTheVolumesAndTogglesAndClearTheSave()
	{
		Start(Menus.Settings);
		var settings = (SettingsPanel)Shown(Menus.Settings);
		var sources = new[] { "Menu", "Music", "FX" }.Select(n => GameObject.Find(n).GetComponent<AudioSource>()).ToList();
		// The slider is set directly to 0.42, yet the stored music volume and the music source
		// both end at 0.4.
		settings.musicVolumeSlider.sliderValue = 0.42f;
		Click(settings.fxLeftArrow);
		Click(settings.fxLeftArrow);
		Click(settings.uiLeftArrow);
		Click(settings.uiLeftArrow);
		Click(settings.uiRightArrow);
		var player = Data.players[0];
		// Two fx lefts give 0.8, and two ui lefts then one right give 0.9.
		Assert.Equal(new[] { 0.9f, 0.4f, 0.8f }, new[] { player.uiVolume, player.musicVolume, player.fxVolume }.Select(v => (float)System.Math.Round(v, 3)));
		// The Menu, Music and FX sources then play at 0.9, 0.4 and 0.4.
		Assert.Equal(new[] { 0.9f, 0.4f, 0.4f }, sources.Select(s => (float)System.Math.Round(s.volume, 3)));

		Click(settings.gamePadButton);
		Click(settings, "Powerups");
		Assert.Equal(GamepadStyle.Tilt, player.gamepadStyle);
		Assert.Equal(LocalisationUtility.GetGamepadStyleName(GamepadStyle.Tilt, 8), settings.gamePadLabel.text);
		Assert.False(player.powerupsEnabled);
		Assert.Equal(Label(LabelID.Powerups) + " : " + Label(LabelID.Off), settings.powerupsLabel.text);

		// Cancel keeps the same player object; confirming replaces it with a fresh one, powerups
		// on and the music slider back at 1.
		Click(settings, "Clear Save");
		var confirm = (ConfirmMenu)Shown(Menus.ConfirmClearData);
		Assert.Equal(Label(LabelID.ClearSaveConfirmMessage), confirm.info.text);
		Click(confirm.cancel);
		Assert.Same(player, Data.players[0]);
		Click(Shown(Menus.Settings), "Clear Save");
		Click(Scene.Find<ConfirmMenu>().confirm);
		settings = (SettingsPanel)Shown(Menus.Settings);
		Assert.NotSame(player, Data.players[0]);
		Assert.True(Data.players[0].powerupsEnabled);
		Assert.Equal(1f, settings.musicVolumeSlider.sliderValue);
		Scene.NoExceptions();
	}

	[Fact]
	public void SignInAsksThenSignsInAndReloadsTheMenu()
	{
		var controller = Start(Menus.Settings);
		Click(Shown(Menus.Settings), "Sign In");
		var confirm = (ConfirmMenu)Shown(Menus.SignIn);
		Assert.Equal(Label(LabelID.SignInInfo), confirm.info.text);
		// Confirm is sent without frames so the finalising state can be caught; shop and back
		// clicks meanwhile leave the confirm menu up with its confirm button hidden.
		confirm.confirm.SendMessage("OnClick");
		Assert.True(SignIn.IsSigningIn);
		Assert.Equal(Label(LabelID.SignInFinalising), confirm.continueLabel.text);
		controller.shopButton.SendMessage("OnClick");
		controller.backNav.SendMessage("OnClick");
		confirm = Scene.All<ConfirmMenu>().Last();
		Assert.Equal((Label(LabelID.SignInFinalising), false), (confirm.continueLabel.text, confirm.confirm.activeSelf));
		// Up to 100 frames for sign-in to finish and reload the Menu scene; the completion log
		// appears exactly once.
		Assert.True(Scene.Until(() => Application.loadedLevelName == "Menu", 100));
		Assert.True(SignIn.IsSignedIn);
		Assert.Single(Scene.Log, "Log: Sign in complete");
		Scene.NoExceptions();
	}

	[Fact]
	public void WithoutCoinsTheShopSellsCoinsAndTheBillingAnswersUnpaid()
	{
		var controller = Start(Menus.PlayerSelect);
		// With no credit, a locked character leads to the not-enough-coins panel, and confirming
		// there opens the shop.
		Click(Scene.All<CharacterOption>().Single(o => o.character == Character.Purin));
		Assert.Equal(Label(LabelID.NotEnoughCoinsInfo), ((PurchaseMenu)Shown(Menus.NotEnoughCoins)).infoLabel.text);
		Click(Scene.Find<PurchaseMenu>(), "Confirm");
		Shown(Menus.PurchaseItem);
		Assert.True(controller.shopButton.activeSelf);
		var items = Scene.All<PurchaseableItem>().OrderBy(i => i.id).ToList();
		// Items in id order carry the amounts from PurchaseItemMenu.coinQuantities; item 1 sells
		// 400 coins for 4.99.
		Assert.Equal(PurchaseItemMenu.coinQuantities, items.Select(i => i.coinValue));
		Assert.Equal("$4.99", items[1].label.text);

		Click(items[1]);
		Assert.Equal(string.Format(Label(LabelID.CoinsPurchase), 400, 4.99f), ((PurchaseMenu)Shown(Menus.PurchaseCoins)).infoLabel.text);
		Click(Scene.Find<PurchaseMenu>(), "Confirm");
		var confirm = (ConfirmMenu)Shown(Menus.ConfirmUnsavedPurchase);
		Assert.Equal(Label(LabelID.SignIn), confirm.cancelLabel.text);
		// Confirming the unsaved purchase goes to billing, which answers not paid; credit stays 0
		// and the coins panel remains.
		Click(confirm.confirm);
		Assert.Contains("Log: IAP: purchase 400coins not paid", Scene.Log);
		Assert.Equal(0u, Data.purchases.Credit);
		Shown(Menus.PurchaseCoins);
		Scene.NoExceptions();
	}

	[Fact]
	public void WithEnoughCreditAnItemIsBoughtOnceTheUnsavedPurchaseIsConfirmed()
	{
		Start(Menus.PlayerSelect, credit: 1000);
		Assert.Equal(1000u, Data.purchases.Credit);
		Click(Scene.All<CharacterOption>().Single(o => o.character == Character.Purin));
		var purchase = (PurchaseMenu)Shown(Menus.PurchaseConfirmation);
		Assert.Equal(string.Format(Label(LabelID.CharacterPurchase), LocalisationUtility.GetCharacterName(Character.Purin), 300), purchase.infoLabel.text);
		Click(purchase, "Confirm");
		Shown(Menus.ConfirmUnsavedPurchase);
		// Credit is only taken once the unsaved-purchase confirm is accepted: 1000 − 300 = 700,
		// and the character is then unlocked.
		Assert.Equal(1000u, Data.purchases.Credit);
		Click(Scene.Find<ConfirmMenu>().confirm);
		Shown(Menus.PlayerSelect);
		Assert.Equal(700u, Data.purchases.Credit);
		Assert.True(Data.purchases.Characters.ElementAt((int)Character.Purin));
		Assert.False(Scene.All<CharacterOption>().Single(o => o.character == Character.Purin).locked);
		Scene.NoExceptions();
	}

	[Fact]
	public void BackStepsThroughTheMenuHistory()
	{
		var controller = Start();
		// backTab is moved so the test can show its y and z kept while x ends at −500 once the
		// history is back to the main menu alone.
		controller.backTab.transform.localPosition = new Vector3(0, 30, 0);
		Click(Scene.Find<MainMenu>().singlePlayer);
		Click(Scene.Find<ModeSelect>(), "Tournament");
		// MenuHistory lists the current menu first, then those before it.
		Assert.Equal(new[] { Menus.PlayerSelect, Menus.ModeSelect, Menus.MainMenu }, MenuController.MenuHistory);
		Assert.Equal(new Vector3(0, 30, 0), controller.backTab.transform.localPosition);

		// A panel's own Back takes the same step as backNav.
		Shown(Menus.PlayerSelect).Back();
		Scene.Frames(20);
		Shown(Menus.ModeSelect);
		Click(controller.backNav);
		Shown(Menus.MainMenu);
		Assert.Equal(new[] { Menus.MainMenu }, MenuController.MenuHistory);
		Assert.Equal(new Vector3(-500, 30, 0), controller.backTab.transform.localPosition);
		// With only the main menu in the history, back leaves it on show.
		Click(controller.backNav);
		Shown(Menus.MainMenu);
		Scene.NoExceptions();
	}

	[Fact]
	public void PlayersWhoJoinAsThePlayerSelectSlidesAwayGetTheirAvatars()
	{
		var controller = Start();
		Click(Scene.Find<MainMenu>().singlePlayer);
		Click(Scene.Find<ModeSelect>(), "Quick Play");
		// Each click gets one frame, so player select is still sliding out when the second pass
		// arrives with two humans; twenty frames later both players have displays.
		foreach (var button in new System.Func<GameObject>[] { () => controller.backNav, () => controller.backNav, () => Scene.Find<MainMenu>().multiPlayer, () => Child(Scene.Find<ModeSelect>(), "Quick Play") })
		{
			button().SendMessage("OnClick");
			Scene.Frames(1);
		}
		Scene.Frames(20);
		Assert.Equal(new[] { 0, 1 }, Scene.All<CharacterCostumeSelection>().Select(d => d.player).OrderBy(p => p));
		Scene.NoExceptions();
	}

	[Fact]
	public void TheControlsScreenAndSaveErrorShowAndReturn()
	{
		Start(Menus.ModeSelect, humans: 2);
		// Setting Data.Menu directly opens the controls panel without a click; continue returns to
		// mode select.
		Data.Menu = Menus.ControlSetup;
		Scene.Frames(20);
		var controls = (ControlsPanel)Shown(Menus.ControlSetup);
		Assert.Equal(new[] { "Controller 8", "PressPlus" }, Scene.All<ControlIdentifier>().Select(c => c.sprite.spriteName));
		Click(controls.continueButton);
		Shown(Menus.ModeSelect);

		// Error is set before the menu so the save-error panel shows the not-enough-space text; ok
		// returns to mode select.
		Data.Error = HKError.NotEnoughSpace;
		Data.Menu = Menus.SaveError;
		Scene.Frames(20);
		var error = (SaveError)Shown(Menus.SaveError);
		Assert.Equal(Label(LabelID.NotEnoughSpace), error.info.text);
		Click(error.ok);
		Shown(Menus.ModeSelect);
		Scene.NoExceptions();
	}

	[Fact]
	public void TheCharacterGridIsTwoRowsOfFiveAndNavigationSkipsLockedOptions()
	{
		Start(Menus.PlayerSelect, humans: 3);
		var options = Scene.All<CharacterOption>();
		// Sorted top row first, then left to right, so grid index matches
		// MenuUtility.GetOrderedCharacter for 0 to 9.
		var grid = options.OrderByDescending(o => o.transform.localPosition.y).ThenBy(o => o.transform.localPosition.x).ToList();
		Assert.Equal(Enumerable.Range(0, 10).Select(MenuUtility.GetOrderedCharacter), grid.Select(o => o.character));
		// Columns are 80.5 apart and the two rows sit at y ±44.3.
		Assert.Equal(new[] { 0f, 80.5f, 161f, 241.5f, 322f }, grid.Take(5).Select(o => (float)System.Math.Round(o.transform.localPosition.x, 2)));
		Assert.Equal(new[] { 44.3f, -44.3f }, grid.Select(o => (float)System.Math.Round(o.transform.localPosition.y, 1)).Distinct());
		// An option is locked when its character value is above the asserted cutoff.
		Assert.Equal(grid.Select(o => o.character > Character.Cinnamoroll), grid.Select(o => o.locked));
		var keys = grid.Select(o => o.GetComponent<MultiInputButton>()).ToList();
		// Right from key 0 goes to 1, but right from key 3 and from key 4 both lead to 0, and left
		// from 0 goes to 3. Up from 0 stays on 0, and up from 5 goes to 0.
		Assert.Same(keys[1], keys[0].selectOnRight);
		Assert.Same(keys[0], keys[3].selectOnRight);
		Assert.Same(keys[3], keys[0].selectOnLeft);
		Assert.Same(keys[0], keys[0].selectOnUp);
		Assert.Same(keys[0], keys[4].selectOnRight);
		Assert.Same(keys[0], keys[5].selectOnUp);

		var players = Scene.All<CharacterCostumeSelection>().OrderBy(d => d.player).Select(d => d.transform.localPosition);
		// Three player displays: two on top at x ±58 and the third centred below.
		Assert.Equal(new[] { new Vector3(-58, 65, 0), new Vector3(58, 65, 0), new Vector3(0, -65, 0) }, players);
		Scene.NoExceptions();
	}
}
