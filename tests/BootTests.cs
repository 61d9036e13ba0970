using System;
using System.Collections.Generic;
using System.Linq;
using PlayHaven;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootShowsEachCreditWhileItsSoundPlaysThenLoadsTheTitleScreen()
	{
		Scene.Fresh();
		var boot = Scene.BootScene();
		var audio = boot.init.GetComponent<AudioSource>();
		var frames = new List<Texture>();
		Assert.True(Scene.Until(() =>
		{
			if (Time.frameCount > 0 && boot.init.display.enabled)
			{
				Assert.True(audio.isPlaying && boot.init.blackout.activeSelf);
				Assert.Equal("", Application.loadedLevelName);
				frames.Add(boot.init.display.mainTexture);
			}
			return Application.loadedLevelName == "titleScreen" && !boot.init.blackout.activeSelf;
		}, 300));
		Assert.Equal(boot.credits, frames.Distinct());
		Assert.All(boot.credits, c => Assert.InRange(frames.Count(f => f == c), 29, 31));
		Assert.Equal(1, Application.levelLoadCount);
		Assert.True(PersistentData.Sing && boot.init && !boot.init.display.enabled);
		Assert.DoesNotContain(Scene.Log, l => l.StartsWith("Exception"));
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
		foreach (var (language, font) in new[] { (Language.CastilianSpanish, data.defaultHeaderFont), (Language.Korean, data.eastAsianHeaderFont), (Language.English, data.defaultHeaderFont) })
		{
			button.gameObject.SendMessage("OnClick");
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
			NerdGPG.Instance().signOut();
			Assert.Null(NerdGPG.Instance().getKeyLoadedData(1));

			SignIn.Begin();
			Assert.True(Scene.Until(() => completed == 2, 10) && slotLoaded);
			Assert.Equal(0.5f, SaveSystem.RetrievePlayerData(0).musicVolume);
			Assert.Equal(0, failed);
			SignIn.Begin();
			Assert.Equal((2, 1, false), (completed, failed, SignIn.IsSigningIn));
		}
		finally
		{
			SignIn.SignInCompleted -= done;
			SignIn.SignInFailed -= fail;
		}
		Assert.DoesNotContain(Scene.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void AnalyticsAndAdsReachTheirServices()
	{
		Scene.Fresh();
		var boot = Scene.BootScene();
		Scene.Frames(1);
		boot.data.GetComponent<Flurry>().LogEvent("Track 01 Start");
		Assert.Equal(new[] { "Track 01 Start" }, boot.data.GetComponent<FlurryAgent>().Events);
		Assert.Contains("Log: Flurry: start session", Scene.Log);
		Assert.Contains("Log: PlayHaven: open notification (opt-out True)", Scene.Log);

		var go = new GameObject("Placement");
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
		Assert.Equal(3, Scene.Log.Count(l => l == "Log: PlayHaven: content request for placement more_games"));
		Assert.DoesNotContain(Scene.Log, l => l.StartsWith("Exception"));
	}
}
