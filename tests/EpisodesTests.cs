/*
 * Each test drives the game as a player would, through clicks, keys and timed waits, and then
 * checks the current scene, the open windows and the shared static state in Profile and
 * PlayerPrefs. Every test boots the game before it starts. The waits give scene changes and window
 * animations time to finish before the next click or assert runs. BootToEpisodes is the shared
 * path for most tests: it boots to the Lobby and then opens the episodes list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Jobs 5 (episodes list), 11 (rewarded ad), 12 (buying skips), the settings part of 13 and
/// job 14's consent flow.
/// </summary>
public class EpisodesTests
{
	//---------------------------------------------------------------------------------------
	static void BootToEpisodes()
	{
		// The 1.5 s wait lets the scene change from the Lobby finish, so the scene assert sees
		// EpisodesList.
		TestGame.BootToLobby();
		Player.Click("Lobby", "OnPlayButtonClick");
		Player.Wait(1.5f);
		Assert.Equal("EpisodesList", ScenesManager.currentScene);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void EpisodesOpenTheirLevelsOrTheSkipWindowAndSettings()
	{
		BootToEpisodes();
		string screen = Player.Show();
		// The item at index 1 shows its number 1-based, as "2" filled into the localized format,
		// and shows its title in upper case.
		Assert.Contains(string.Format(Strings.Get("EpisodesList_Episode"), "2"), screen);
		Assert.Contains(((string)Info.episodes[1].title).ToUpper(), screen);

		// With fresh progress, clicking the second episode opens the skip window aimed at that
		// episode's info object instead of its levels.
		Player.Click("EpisodeItem1", "OnButtonClick");
		SkipWindow skipWindow = (SkipWindow)WindowsManager.GetOpenedWindow("SkipWindow");
		Assert.Same(Info.episodes[1], skipWindow.skipToEpisode);
		Player.Wait(0.5f);
		Player.Click("SkipWindow", "OnOutsideClick");
		Player.Wait(0.5f);

		Player.Click("EpisodesList", "OnSettingsButtonClick");
		Assert.True(WindowsManager.IsWindowOpened("SettingsWindow"));
		Player.Wait(0.5f);
		// Escape closes the settings window in the same way that an outside click closes the skip
		// window.
		Player.Key("Escape");
		Player.Wait(0.5f);

		Player.Click("EpisodeItem0", "OnButtonClick");
		Player.Wait(1.5f);
		Assert.Equal("LevelsList", ScenesManager.currentScene);
		// The first episode opens the levels list on page 0.
		Assert.Equal(0, Profile.currentLevelsList.pageIndex);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void RewardedAdGivesASkipAndFailuresEndInTheirMessage()
	{
		BootToEpisodes();
		// The skip count is captured first, so the asserts below compare against it rather than
		// against a fixed number.
		int skips = Profile.skipsCount;
		Player.Click("EpisodeItem1", "OnButtonClick");
		Player.Wait(0.5f);

		// A waiting window covers the ad load. About a second later the reward has added exactly
		// one skip and the got-skips dialog is open.
		Player.Click("SkipWindow", "OnAdsButtonClick");
		Assert.True(WindowsManager.IsWindowOpened("WaitingWindow"));
		Player.Wait(1);
		Assert.Equal(skips + 1, Profile.skipsCount);
		Assert.True(WindowsManager.IsWindowOpened("GotSkipsDialog"));
		// Dismissing the dialog leaves the skip window open, so the next ad click reaches it.
		Player.Click("GotSkipsDialog", "OnOkButtonClick");
		Player.Wait(0.5f);

		// This test flag makes ad loads fail, so the next click ends in the loading-error message.
		AppodealAds.Unity.Api.Appodeal.failLoadsForTest = true;
		Player.Click("SkipWindow", "OnAdsButtonClick");
		Player.Wait(1);
		MessageDialog dialog = (MessageDialog)WindowsManager.GetOpenedWindow("MessageDialog");
		Assert.Equal((string)Strings.Get("SkipWindow_ErrorLoadingAds"), dialog.message.text);
		Player.Click("MessageDialog", "OnOkButtonClick");
		Player.Wait(0.5f);

		// The SDK reports a video closed before its end.
		Player.Find("AdsManager").GetComponent<AdsManager>().onRewardedVideoClosed(false);
		// An unfinished video shows the viewing-error message, and the skip count stays at the
		// single skip from the first ad.
		Player.Wait(0.5f);
		dialog = (MessageDialog)WindowsManager.GetOpenedWindow("MessageDialog");
		Assert.Equal((string)Strings.Get("SkipWindow_ErrorViewingAds"), dialog.message.text);
		Assert.Equal(skips + 1, Profile.skipsCount);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void BuyButtonWaitsForTheStoreAndOnlyAnApprovedPurchaseGivesSkips()
	{
		TestGame.Boot();
		SkipWindow window = (SkipWindow)WindowsManager.ShowWindow("SkipWindow");
		// One frame after showing, the buy button is still hidden. It appears after the second
		// frame.
		Engine.Frame();
		Assert.False(window.buyButton.activeSelf);
		Engine.Frame();
		Assert.True(window.buyButton.activeSelf);

		// The Logo's scene change closes that window; the next one finds the store ready.
		Player.Wait(1);
		WindowsManager.ShowWindow("SkipWindow");
		Player.Wait(0.5f);
		int skips = Profile.skipsCount;
		Assert.True(Player.Click("SkipWindow", "OnBuyButtonClick"));
		Player.Wait(0.5f);
		// Without an approval, the buy click gives no skips and opens no dialog.
		Assert.Equal(skips, Profile.skipsCount);
		Assert.False(WindowsManager.IsWindowOpened("GotSkipsDialog"));

		// After approving the first consumable's id, the next buy adds 5 skips, opens the dialog
		// and stores HasPurchases as 1.
		UnityPurchasing.ApproveForTest(PurchaseManager.consumableRewards[0].id);
		Assert.True(Player.Click("SkipWindow", "OnBuyButtonClick"));
		Player.Wait(0.5f);
		Assert.Equal(skips + 5, Profile.skipsCount);
		Assert.True(WindowsManager.IsWindowOpened("GotSkipsDialog"));
		Assert.Equal(1, PlayerPrefs.GetInt("HasPurchases"));
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void SettingsReloadInColourblindModeAndAskBeforeResetAndCompleteAll()
	{
		BootToEpisodes();
		Player.Click("EpisodesList", "OnSettingsButtonClick");
		Player.Wait(0.5f);
		SettingsWindow settings = (SettingsWindow)WindowsManager.GetOpenedWindow("SettingsWindow");
		// Both consent buttons stay hidden here. This test serves no country code, unlike the
		// consent test, which serves one.
		Assert.False(settings.appodealGDPROnButton.activeSelf || settings.appodealGDPROffButton.activeSelf);

		Player.Click("SettingsWindow", "OnColorblindButtonClick");
		Player.Wait(1.5f);
		Assert.True(Profile.colorblindMode);
		Assert.Equal("EpisodesList", ScenesManager.currentScene);
		// The colour-blind switch reloads the episodes list with every window closed. Level
		// colours loaded after that hold the converted value.
		Assert.True(WindowsManager.isAllWindowsClosed);
		Profile.currentLevelsList.LoadLevelInfo("1");
		ColorInfo color = Profile.currentLevelsList.GetLevel("1").info.colors[0];
		Assert.Equal(MyUtils.ConvertColorToColorblind(color.colorValue), color.value);

		Player.Click("EpisodesList", "OnSettingsButtonClick");
		Player.Wait(0.5f);
		Player.Click("SettingsWindow", "OnCompleteAllButtonClick");
		Player.Wait(0.5f);
		// Complete-all waits for confirmation, so the level at index 7 is still not started until
		// Yes is clicked.
		Assert.Equal(LevelState.NotStarted, Profile.preset.levels[7].state);
		Player.Click("ConfirmDialog", "OnYesButtonClick");
		Player.Wait(1.5f);
		Assert.Equal("Lobby", ScenesManager.currentScene);
		Assert.All(Profile.preset.levels, level => Assert.Equal(LevelState.Completed, level.state));

		WindowsManager.ShowWindow("SettingsWindow");
		Player.Wait(0.5f);
		Player.Click("SettingsWindow", "OnResetButtonClick");
		Player.Wait(0.5f);
		Player.Click("ConfirmDialog", "OnYesButtonClick");
		Player.Wait(1.5f);
		Assert.All(Profile.preset.levels, level => Assert.Equal(LevelState.NotStarted, level.state));
		// A confirmed reset returns every level to not started and sets the skip count to 3.
		Assert.Equal(3, Profile.skipsCount);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void EuPlayersAnswerConsentOnceAndAdsStartWithTheAnswer()
	{
		// The served reply is disposable, so the using block scopes it to this test.
		using (TestGame.Serve("{\"countryCode\":\"DE\"}"))
		{
			TestGame.Boot();
			Player.Wait(3);
			// The consent window is still absent at 3 s. By 8 s it is open on the Level scene, and
			// the ads have not initialized before the answer.
			Assert.False(WindowsManager.IsWindowOpened("AppodealWindow"));
			Player.Wait(5);
			Assert.Equal("Level", ScenesManager.currentScene);
			Assert.True(WindowsManager.IsWindowOpened("AppodealWindow"));
			Assert.DoesNotContain("Appodeal: initialize", TestGame.output.ToString());

			Player.Click("AppodealWindow", "OnNoButtonClick");
			Player.Wait(0.5f);
			AppodealAnswerWindow answer = (AppodealAnswerWindow)WindowsManager.GetOpenedWindow("AppodealAnswerWindow");
			Assert.Equal((string)Strings.Get("Appodeal_AnswerNo"), answer.message.text);
			// Answering No stores 0 under AppodealGDPR and starts the ads with consent false.
			Assert.Equal(0, PlayerPrefs.GetInt("AppodealGDPR"));
			Assert.Contains("consent=False", TestGame.output.ToString());

			// Settings offers the consent window again, now closable from outside.
			SettingsWindow settings = (SettingsWindow)WindowsManager.ShowWindow("SettingsWindow");
			Player.Wait(0.5f);
			Assert.True(settings.appodealGDPROffButton.activeSelf);
			Player.Click("SettingsWindow", "OnAppodealButtonClick");
			Player.Wait(0.5f);
			Assert.True(((AppodealWindow)WindowsManager.GetOpenedWindow("AppodealWindow")).openFromSettings);

			// Booting with kept prefs reuses the stored answer. The window never reopens, and the
			// ads start again with consent false.
			TestGame.Boot(true);
			Player.Wait(8);
			Assert.False(WindowsManager.IsWindowOpened("AppodealWindow"));
			Assert.Contains("consent=False", TestGame.output.ToString());
		}
	}
}
