using System.Linq;
using UnityEngine;
using Xunit;

// Progress, the levels list and the skip window (jobs 2, 6, 10), and the level data they read.
public class ProfileTests
{
	//---------------------------------------------------------------------------------------
	// Boots with the given progress saved, as if an earlier run left it, and waits in the Lobby.
	static void BootToLobby(params LevelState[] states)
	{
		TestGame.Boot();
		Player.Wait(0.1f);
		for (int i = 0; i < states.Length; i++) Profile.preset.levels[i].state = states[i];
		TestGame.Boot(keepPrefs: true);
		Player.Wait(7);
		Assert.Equal("Lobby", ScenesManager.currentScene);
	}

	static void OpenEpisodesList()
	{
		Player.Click("Lobby", "OnPlayButtonClick");
		Player.Wait(2);
	}

	static void OpenLevelsList(int episode)
	{
		OpenEpisodesList();
		Player.Click("EpisodeItem" + episode, "OnButtonClick");
		Player.Wait(2);
		Assert.Equal("LevelsList", ScenesManager.currentScene);
	}

	static LevelItem Item(int index)
	{
		return Player.Find("LevelItem" + index).GetComponent<LevelItem>();
	}

	static SkipWindow OpenedSkipWindow()
	{
		return WindowsManager.GetOpenedWindows().OfType<SkipWindow>().Single();
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void Logo_FirstRunPlaysLevelOne_LaterRunsGoToLobby()
	{
		TestGame.Boot();
		Player.Wait(4);
		Assert.Equal("Logo", ScenesManager.currentScene);
		Player.Wait(3);
		Assert.Equal("Level", ScenesManager.currentScene);
		Assert.Equal("1", Profile.currentLevel.id);
		Assert.Equal(LevelState.OPENED, Profile.preset.levels[0].state);

		// The opened level outlives the restart, so the Logo leads to the Lobby.
		TestGame.Boot(keepPrefs: true);
		Player.Wait(7);
		Assert.Equal("Lobby", ScenesManager.currentScene);
		Assert.Equal(LevelState.OPENED, Profile.preset.levels[0].state);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void LevelsList_ShowsItemsByProgress_OpensOpenLevels_OffersSkipForLocked()
	{
		BootToLobby(LevelState.Completed, LevelState.Skipped);
		OpenLevelsList(0);

		Assert.IsType<CompletedLevelItem>(Item(0));
		Assert.IsType<UncompletedLevelItem>(Item(1));
		Assert.False(((UncompletedLevelItem)Item(1)).blinker.isActive);
		Assert.True(((UncompletedLevelItem)Item(2)).blinker.isActive);
		Assert.IsType<LockedLevelItem>(Item(3));

		// Switch mode swaps two picked items; the json button prints the order.
		Player.Click("LevelsList", "OnSwitchButtonClick");
		Player.Click("LevelItem0", "OnButtonClick");
		Player.Click("LevelItem1", "OnButtonClick");
		Player.Click("LevelsList", "OnJsonButtonClick");
		Assert.Contains("{\"id\":\"2\",\"p\":\"2\"},\n{\"id\":\"1\",\"p\":\"1\"},\n{\"id\":\"3\"", TestGame.output.ToString());
		Player.Click("LevelsList", "OnSwitchButtonClick");

		Player.Click("LevelItem3", "OnButtonClick");
		Player.Wait(1);
		Assert.Equal("4", OpenedSkipWindow().skipToLevel.id);

		// The skipped level is open: it starts.
		Player.Key("Escape");
		Player.Wait(1);
		Player.Click("LevelItem1", "OnButtonClick");
		Player.Wait(2);
		Assert.Equal("Level", ScenesManager.currentScene);
		Assert.Equal("2", Profile.currentLevel.id);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void SkipWindow_ToLevel_MarksPassedLevelsSkipped_AndOpensIt()
	{
		BootToLobby(LevelState.OPENED);
		OpenLevelsList(0);
		Player.Click("LevelItem2", "OnButtonClick");
		Player.Wait(1);
		// Two levels away: the text for one level jumped over, and a cost of two.
		SkipWindow window = OpenedSkipWindow();
		Assert.StartsWith(string.Format(Strings.Get("SkipWindow_SkipLevel_One"), 3), window.message.text);
		Assert.Contains("2", window.skipButtonLabel.text);
		Assert.True(window.skipButton.activeSelf);

		Player.Click("SkipWindow", "OnSkipButtonClick");
		Player.Wait(2);
		Assert.Equal("Level", ScenesManager.currentScene);
		Assert.Equal("3", Profile.currentLevel.id);
		Assert.Equal(1, Profile.skipsCount);
		Assert.Equal(new[] { LevelState.Skipped, LevelState.Skipped, LevelState.OPENED }, Profile.preset.levels.Take(3).Select(l => l.state));
		Assert.Equal("3", Profile.lastLevel.id);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void SkipWindow_ToEpisode_NeedsASkipPerLevel_ThenOpensItsFirstLevel()
	{
		BootToLobby(LevelState.OPENED);
		OpenEpisodesList();
		Player.Click("EpisodeItem1", "OnButtonClick");
		Player.Wait(1);

		// Four levels to pass, three skips: the skip button is off until a skip more comes.
		SkipWindow window = OpenedSkipWindow();
		Assert.False(window.skipButton.activeSelf);
		Assert.True(window.disabledSkipButton.activeSelf);
		Profile.skipsCount += 1;
		Assert.True(window.skipButton.activeSelf);

		Player.Click("SkipWindow", "OnSkipButtonClick");
		Player.Wait(2);
		Assert.Equal("5", Profile.currentLevel.id);
		Assert.Equal(1, Profile.currentLevelsList.pageIndex);
		Assert.Equal(0, Profile.skipsCount);
		Assert.All(Profile.preset.levels.Take(4), l => Assert.Equal(LevelState.Skipped, l.state));
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void SkipWindow_FromPause_WhileTheDoubleTapMessageIsOpen_OpensTheNextLevelWithNoWindowLeft()
	{
		BootToLobby(LevelState.Completed, LevelState.Completed);
		OpenLevelsList(0);
		Player.Click("LevelItem2", "OnButtonClick");
		Player.Wait(3);
		Assert.True(WindowsManager.IsWindowOpened("TutorialMessageWindow"));

		Player.Click("Level", "OnPauseButtonClick");
		Player.Wait(1);
		Player.Click("PauseWindow", "OnSkipButtonClick");
		Player.Wait(1);
		Player.Click("SkipWindow", "OnSkipButtonClick");
		Player.Wait(4);
		Assert.Equal(LevelState.Skipped, Profile.preset.levels[2].state);
		Assert.Equal("4", Profile.currentLevel.id);
		Assert.Equal(4, Level.instance.points.Count);
		Assert.True(WindowsManager.isAllWindowsClosed);

		// A later scene change still goes through.
		Player.Click("Level", "OnPauseButtonClick");
		Player.Wait(1);
		Player.Click("PauseWindow", "OnExitButtonClick");
		Player.Wait(2);
		Assert.Equal("LevelsList", ScenesManager.currentScene);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void LastLevel_IsTheFirstNotPassed_AcrossEpisodes_AndLocksWhatFollows()
	{
		BootToLobby(LevelState.Completed, LevelState.Skipped, LevelState.Completed, LevelState.Completed, LevelState.OPENED);
		LevelProfile[] levels = Profile.preset.levels;
		Assert.Equal("5", Profile.lastLevel.id);
		Assert.False(Profile.IsLevelLocked(levels[4]));
		Assert.True(Profile.IsLevelLocked(levels[5]));

		// A gap before a completed level makes the gap the last level.
		levels[1].state = LevelState.NotStarted;
		Assert.Equal("2", Profile.lastLevel.id);
		Assert.True(Profile.IsLevelLocked(levels[2]));

		// With every level passed, the last one is the last level and nothing is locked.
		Profile.CompleteAll();
		Assert.Equal("8", Profile.lastLevel.id);
		Assert.DoesNotContain(levels, l => Profile.IsLevelLocked(l));
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void Shapes_PairBlocksWithAreas_AFillThenItsOutline_AnOutlineAlone()
	{
		TestGame.Boot();
		Player.Wait(0.1f);
		// Level 7 (episode 2, folder 2/3): fills of 6, 3 and 4 points, then an outline-only area.
		Profile.currentLevelsList.LoadLevelInfo("7");
		LevelInfo info = Profile.currentLevelsList.GetLevel("7").info;
		Assert.Equal("Levels/2/3", info.path);
		Assert.Equal(new[] { 6, 3, 4 }, info.areas.Take(3).Select(a => a.fillCoords.Length));
		Assert.Equal(new[] { 7, 4, 5, 5 }, info.areas.Select(a => a.outlineCoords.Length));
		Assert.Null(info.areas[3].fillCoords);
		Assert.Equal(new Vector3(-1.4f, 2.6f, 0), info.areas[2].fillCoords[0]);
		Assert.Equal(info.areas[2].outlineCoords[0], info.areas[2].outlineCoords[4]);

		// Loaded once: a second call keeps the same info.
		Profile.currentLevelsList.LoadLevelInfo("7");
		Assert.Same(info, Profile.currentLevelsList.GetLevel("7").info);
	}
}
