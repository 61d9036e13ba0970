/*
 * Checks the game's start-up and its services: the start program and its credits, the title screen
 * waiting for a sound, the language button, cloud sign-in, and the analytics and ads calls. Each
 * test begins from Scene.Fresh, runs frames, and then reads the scene, PlayerPrefs or Scene.Log,
 * the lines written while the frames ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayHaven;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using Object = UnityEngine.Object;

public class BootTests
{
	/// <summary>The start (host's Program) shows each credit while its one-second sound plays, 30 frames a second,
	/// then loads the title screen with the analytics session and the ads' notification open, and returns 0.</summary>
	[Fact]
	public void TheStartShowsEachCreditWhileItsSoundPlaysThenLoadsTheTitleScreen()
	{
		Scene.Fresh();
		var console = Console.Out;
		var output = new System.IO.StringWriter();
		// Console output is captured to read the boot line, and the finally block restores it even
		// if Main throws.
		Console.SetOut(output);
		int result;
		try { result = Program.Main(); }
		finally { Console.SetOut(console); }
		Assert.Equal(0, result);
		string booted = output.ToString().Split('\n').Last(l => l.StartsWith("Booted"));
		// The frame number follows the fixed prefix and must be between 2 * 29 = 58 and 2 * 31 + 4
		// = 66.
		Assert.InRange(int.Parse(booted.Substring("Booted to titleScreen at frame ".Length)), 2 * 29, 2 * 31 + 4);
		var init = Scene.Find<Init>();
		// The display is left on the last credit, Credit 2, with both the display and the blackout
		// off.
		Assert.Equal(("Credit 2", false, false), (init.display.mainTexture.name, init.display.enabled, init.blackout.activeSelf));
		// A load count of 1 means the title screen was loaded exactly once.
		Assert.Equal(("titleScreen", 1), (Application.loadedLevelName, Application.levelLoadCount));
		Assert.True(PersistentData.Sing);
		Assert.Contains(Scene.Log, l => l.StartsWith("Log: Flurry: start session"));
		Assert.Contains("Log: PlayHaven: open notification (opt-out True)", Scene.Log);
		Scene.NoExceptions();
	}

	/// <summary>With no credits and a one-second sound playing on awake, the title screen waits for the sound to end.</summary>
	[Fact]
	public void TheTitleScreenWaitsForASoundStillPlaying()
	{
		Scene.Fresh();
		var root = Scene.Add<UIRoot>("UI Root").gameObject;
		// The root stays inactive until every field of Init is set, so its start-up code sees them
		// all when SetActive(true) runs.
		root.SetActive(false);
		Object.DontDestroyOnLoad(root);
		var init = root.AddComponent<Init>();
		init.openingCredits = new List<Texture>();
		init.display = Scene.Add<UITexture>("Display", init.transform);
		init.blackout = Scene.Add<UITexture>("Blackout", init.transform).gameObject;
		// 44100 samples at 44100 Hz make a one-second clip.
		init.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("Sound", 44100, 1, 44100, false);
		root.SetActive(true);
		// After 28 frames the title screen is still not loaded; within 8 more the blackout goes
		// and the sound has ended.
		Assert.False(Scene.Until(() => Application.loadedLevelName == "titleScreen", 28));
		Assert.True(Scene.Until(() => !init.blackout.activeSelf, 8));
		Assert.Equal(("titleScreen", false), (Application.loadedLevelName, init.audio.isPlaying));
		Scene.NoExceptions();
	}

	[Fact]
	public void LanguageButtonCyclesLanguagesRelocalisesLabelsAndSwapsFonts()
	{
		Scene.Fresh();
		var data = Scene.Data();
		data.defaultHeaderFont = Scene.Add<UIFont>("Header font");
		data.eastAsianHeaderFont = Scene.Add<UIFont>("East-Asian header font");
		var title = Scene.Add<Localiser>("Title");
		title.labelId = LabelID.SettingsMenuTitle;
		var label = title.GetComponent<UILabel>();
		label.font = data.defaultHeaderFont;
		var button = Scene.Add<LanguageButton>("Language");
		button.label = Scene.Add<UILabel>("Language label");
		Scene.Frames(1);
		Assert.Equal("English", button.label.text);
		var texts = new List<string> { label.text };
		// Each click moves to the next language: English, then Castilian Spanish, then Korean,
		// then back to English, with only Korean taking the East-Asian header font.
		foreach (var (language, font) in new[] { (Language.CastilianSpanish, data.defaultHeaderFont), (Language.Korean, data.eastAsianHeaderFont), (Language.English, data.defaultHeaderFont) })
		{
			button.gameObject.SendMessage("OnClick");
			// The choice is stored in PlayerPrefs under "Language" as the enum's number.
			Assert.Equal((language, language.ToString(), (int)language), (LocalisationUtility.Language, button.label.text, PlayerPrefs.GetInt("Language")));
			Assert.Same(font, label.font);
			texts.Add(label.text);
		}
		Assert.Equal(new[] { "Settings", "Ajustes", "설정", "Settings" }, texts);
	}

	[Fact]
	public void SignInAuthenticatesLoadsTheCloudSlotsAndFailsWhenAlreadySignedIn()
	{
		Scene.Fresh();
		var data = Scene.Data();
		int completed = 0, failed = 0;
		bool slotLoaded = false;
		// done records whether cloud slot 1 was loaded at the moment sign-in completed.
		EventHandler done = (s, e) => { completed++; slotLoaded = NerdGPG.Instance().getKeyLoadedData(1) != null; }, fail = (s, e) => failed++;
		SignIn.SignInCompleted += done;
		SignIn.SignInFailed += fail;
		try
		{
			SignIn.Begin();
			Assert.True(Scene.Until(() => completed == 1, 10));
			Assert.True(SignIn.IsSignedIn && Social.localUser.authenticated);
			data.players[0].musicVolume = 0.5f;
			data.Save();
			// Signing out clears the loaded slot, so the next sign-in must load it again.
			NerdGPG.Instance().signOut();
			Assert.Null(NerdGPG.Instance().getKeyLoadedData(1));

			SignIn.Begin();
			Assert.True(Scene.Until(() => completed == 2, 10) && slotLoaded);
			// The music volume of 0.5 read back must have come from the cloud slot saved above.
			Assert.Equal(0.5f, SaveSystem.RetrievePlayerData(0).musicVolume);
			Assert.Equal(0, failed);
			SignIn.Begin();
			// A Begin while already signed in fails at once: one failure, no new completion and no
			// sign-in in progress.
			Assert.Equal((2, 1, false), (completed, failed, SignIn.IsSigningIn));
			NerdGPG.Instance().signOut();
			SignIn.Begin();
			EngineLoop.Run(1, 41f);
			NerdGPG.Instance().signOut();
			SignIn.Begin();
			Scene.Frames(3);
			// Of the last two sign-ins, one completes and one fails, bringing the counts to three
			// and two.
			Assert.Equal((3, 2), (completed, failed));
		}
		finally
		{
			// The events are static, so the handlers are removed even when an assert throws.
			SignIn.SignInCompleted -= done;
			SignIn.SignInFailed -= fail;
		}
		Scene.NoExceptions();
	}

	[Fact]
	public void AnalyticsAndAdsReachTheirServices()
	{
		Scene.Fresh();
		// The key is set before the first frame, and the session then starts with it.
		Scene.Data().GetComponent<Flurry>().androidFlurryKey = "KEY1";
		Scene.Frames(1);
		Assert.Contains("Log: Flurry: start session with key KEY1", Scene.Log);
		Scene.Race();
		Scene.FinishRace();
		// The race adds exactly two Flurry events, the start and the finish of Track 01.
		Assert.Equal(new[] { "Log: Flurry: event Track 01 Start", "Log: Flurry: event Track 01 Finished" }, Scene.Log.Where(l => l.StartsWith("Log: Flurry: event")));

		var go = new GameObject("Placement");
		// The object stays inactive until the helper points at the requester, so enabling and
		// starting both find it.
		go.SetActive(false);
		var requester = go.AddComponent<PlayHavenContentRequester>();
		requester.placement = "more_games";
		var placement = go.AddComponent<PlayHavenPlacementHelper>();
		placement.contentRequester = requester;
		placement.activateOnEnable = placement.activateOnStart = true;
		go.SetActive(true);
		Scene.Frames(1);
		Scene.Add<MoreGames>("More games").moreGames = requester;
		GameObject.Find("More games").SendMessage("OnClick");
		// Three requests are expected: the two activation flags and the click together make three.
		Assert.Equal(3, Scene.Log.Count(l => l == "Log: PlayHaven: content request for placement more_games"));
		Scene.NoExceptions();
	}
}
