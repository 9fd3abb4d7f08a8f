/*
 * Each test boots the game to the lobby and drives it with Player clicks, keys and waits. It then
 * checks scenes, windows, ads and the captured TestGame output. Scene loads take time, so every
 * check after a LoadScene or a button click follows a wait long enough for the change. Counters
 * hooked to ScenesManager and AdsManager events count reports across those waits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 3 and 4 (the Lobby), scene changes, and job 14's interstitial.
/// </summary>
public class ScenesTests
{
	//---------------------------------------------------------------------------------------
	[Fact]
	public void LobbyFillsItsPictureThenShowsTheSloganAndOneHouseAd()
	{
		TestGame.BootToLobby();
		Lobby lobby = Player.Find("Lobby").GetComponent<Lobby>();

		Player.Wait(4);
		Assert.NotEmpty(lobby.areas);
		// After four seconds, only areas whose info has a fill must be filled; areas without a
		// fill are not checked.
		Assert.All(lobby.areas.Where(area => area.info.hasFill), area => Assert.True(area.filled));
		Assert.Equal(1f, lobby.slogan.color.a);
		Assert.Equal((string)Strings.Get("Slogan"), lobby.slogan.text);
		// The captured output is split into lines, and exactly one line may mention showAd, so a
		// second ad call in the lobby fails the test.
		Assert.Single(TestGame.output.ToString().Split("\n"), line => line.Contains("showAd"));
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void LobbyButtonsOpenTheirScenesAndQuitAsksFirst()
	{
		TestGame.BootToLobby();

		Player.Click("Lobby", "OnOurGamesButtonClick");
		Assert.Contains(Settings.moreGamesUrl, TestGame.output.ToString());

		// With no window open, Escape brings up the ConfirmDialog, and No must close it and leave
		// no window open; a second Escape followed by Yes must set quitRequested.
		Player.Key("Escape");
		Player.Wait(0.5f);
		Player.Click("ConfirmDialog", "OnNoButtonClick");
		Player.Wait(0.5f);
		Assert.True(WindowsManager.isAllWindowsClosed);
		Player.Key("Escape");
		Player.Wait(0.5f);
		Player.Click("ConfirmDialog", "OnYesButtonClick");
		Assert.True(Application.quitRequested);

		Player.Click("Lobby", "OnAboutButtonClick");
		Player.Wait(1.5f);
		Assert.Equal("About", ScenesManager.currentScene);

		// Boots again so the Play button is clicked from a fresh lobby, since the About scene has
		// replaced it.
		TestGame.BootToLobby();
		Player.Click("Lobby", "OnPlayButtonClick");
		Player.Wait(1.5f);
		Assert.Equal("EpisodesList", ScenesManager.currentScene);
		Assert.Contains("EpisodeItem0", Player.Show());
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void SceneChangeClosesWindowsAndReportsOnce()
	{
		TestGame.BootToLobby();
		int loads = 0;
		ScenesManager.OnLoadComplete += () => loads++;

		WindowsManager.ShowWindow("SettingsWindow");
		Player.Wait(0.5f);
		ScenesManager.LoadScene("EpisodesList");
		// This second request arrives while the first is still loading and is dropped. After 0.2
		// the scene is still Lobby, and once loading ends it is EpisodesList with loads equal to
		// 1.
		ScenesManager.LoadScene("LevelsList");
		Player.Wait(0.2f);
		Assert.Equal("Lobby", ScenesManager.currentScene);
		Player.Wait(1.5f);

		Assert.Equal("EpisodesList", ScenesManager.currentScene);
		Assert.True(WindowsManager.isAllWindowsClosed);
		Assert.Equal(1, loads);
		Assert.Contains("scene: EpisodesList", Player.Show());
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void AdsStartAtOnceOutsideTheEuWithTheRemoteIntervalAndABannerWhilePlaying()
	{
		// The callback supplies the remote value 10000, which must be stored as an interval of 10.
		// The consent line in the output shows that ads start at once.
		TestGame.BootToLobby(false, () => Firebase.RemoteConfig.FirebaseRemoteConfig.fetchedValuesForTest = new Dictionary<string, string> { { "interstitial_ads_interval", "10000" } });
		Assert.Contains("consent=True", TestGame.output.ToString());
		Assert.Equal(10f, PlayerPrefs.GetFloat("InterstitialInterval"));
		int shown = 0;
		AdsManager.OnInterstitialShow += () => shown++;

		Player.Click("Lobby", "OnPlayButtonClick");
		Player.Wait(2);
		Assert.Equal(0, shown);

		// Loaded once the interval has passed, shown only at the next scene change.
		Player.Wait(10);
		Assert.Equal(0, shown);
		// Picks the second preset level and loads its info so the Level scene gets that level's
		// background colour. This scene change shows the interstitial loaded during the wait, and
		// it also brings up the banner.
		Profile.currentLevel = Profile.preset.levels[1];
		Profile.currentLevelsList.LoadLevelInfo("2");
		ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
		Player.Wait(2);
		Assert.Equal(1, shown);
		Assert.True(AdsManager.isBannerShown);

		// Leaving the Level scene must hide the banner again.
		ScenesManager.LoadScene("LevelsList");
		Player.Wait(2);
		Assert.False(AdsManager.isBannerShown);
	}
}
