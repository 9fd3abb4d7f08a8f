/*
 * Plays the game end to end through TestGame.Boot and simulated Player clicks and waits. It then
 * checks the current scene, the shown text, the captured console log and game statics. The plural
 * test calls MyUtils directly. Booting with keepPrefs reuses the last prefs file, so settings from
 * one run are read back by the next.
 */
using UnityEngine;
using Xunit;

public class StringsTests
{
	//---------------------------------------------------------------------------------------
	[Fact]
	public void RussianRelabelsOpenScreensAndLanguageAndSoundOutliveRestart()
	{
		// A first run plays level 1, so the restart lands on the Lobby, with its sound.
		TestGame.Boot();
		Player.Wait(7);
		// keepPrefs keeps the prefs file from the boot above, while every other static is reset.
		TestGame.Boot(keepPrefs: true);
		Player.Wait(7);
		Assert.Equal("Lobby", ScenesManager.currentScene);
		Assert.Contains("Sound: win_middle", TestGame.output.ToString());
		Player.Click("Lobby", "OnPlayButtonClick");
		Player.Wait(2);
		Player.Click("EpisodesList", "OnSettingsButtonClick");
		Player.Wait(1);
		Player.Click("SettingsWindow", "OnLanguageButtonClick");
		Player.Wait(1);
		// Show returns the visible text, which still holds the English episode list behind the
		// language list.
		string languages = Player.Show();
		Assert.Contains("English", languages);
		Assert.Contains("Русский", languages);
		Assert.Contains("Episode 1", languages);

		// The next assert expects this click to switch the language to russian.
		Player.Click("Button1", "OnButtonClick");
		Player.Wait(1);
		Assert.Equal("russian", Localizing.currentLanguage);
		string screen = Player.Show();
		// The episode items under the settings window and the window's own label follow.
		Assert.Contains("Эпизод 1", screen);
		Assert.Contains("ПЕРВЫЕ ШАГИ", screen);
		Assert.Contains("Russian", screen);
		Assert.DoesNotContain("Episode 1", screen);

		// Sound is turned off after the language change, so the restart has to restore both
		// settings from prefs.
		Player.Click("SettingsWindow", "OnSoundButtonClick");
		Assert.False(SoundManager.soundEnabled);

		TestGame.Boot(keepPrefs: true);
		Player.Wait(7);
		Assert.Equal("russian", Localizing.currentLanguage);
		Assert.False(SoundManager.soundEnabled);
		Assert.Contains("Каждый цвет на своё место", Player.Show());
		// Sound stays off: not even the Lobby's fill sound plays.
		Assert.DoesNotContain("Sound: ", TestGame.output.ToString());
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void AppsFlyerStartsAndAdViewAndLevelSkipAreLogged()
	{
		TestGame.Boot();
		Player.Wait(7);
		// Boot gives each run a new StringWriter, so these checks see only this run's log.
		Assert.Contains("AppsFlyer: init", TestGame.output.ToString());
		// With fresh prefs, the first run opens a level.
		Assert.Equal("Level", ScenesManager.currentScene);

		Player.Click("Level", "OnPauseButtonClick");
		Player.Wait(1);
		Player.Click("PauseWindow", "OnSkipButtonClick");
		Player.Wait(1);
		Player.Click("SkipWindow", "OnAdsButtonClick");
		Player.Wait(2);
		Assert.Contains("FB: LogAppEvent AdViewed", TestGame.output.ToString());
		// Watching the ad is logged, but no skip is spent yet.
		Assert.DoesNotContain("LevelSkipped", TestGame.output.ToString());

		Player.Click("GotSkipsDialog", "OnOkButtonClick");
		Player.Wait(1);
		Player.Click("SkipWindow", "OnSkipButtonClick");
		Player.Wait(2);
		Assert.Contains("FB: LogAppEvent LevelSkipped level_id=1", TestGame.output.ToString());
		Assert.Equal(LevelState.Skipped, Profile.preset.GetLevel("1").state);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void PluralWordFollowsTheRussianRule()
	{
		// Each number lands by its last two digits. For example, 121 ends in 1 but not 11, so it
		// takes the first form. 2–4, but not 12–14, take the second form. 112 and 0 take the
		// third.
		int[] one = { 1, 21, 101, 121 };
		int[] two = { 2, 3, 4, 22, 24, 102 };
		int[] five = { 0, 5, 11, 12, 14, 19, 20, 25, 30, 111, 112, 114 };
		Assert.All(one, n => Assert.Equal("пропуск", MyUtils.GetNumericEnding(n, "пропуск", "пропуска", "пропусков")));
		Assert.All(two, n => Assert.Equal("пропуска", MyUtils.GetNumericEnding(n, "пропуск", "пропуска", "пропусков")));
		Assert.All(five, n => Assert.Equal("пропусков", MyUtils.GetNumericEnding(n, "пропуск", "пропуска", "пропусков")));
	}
}
