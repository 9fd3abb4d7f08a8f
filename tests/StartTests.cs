/*
 * Checks how the game starts and how windows close. A plain boot must land on the Logo scene with
 * the preset, language and strings loaded. The window tests boot to the lobby, then use Escape,
 * outside clicks and consent changes to see which window closes and when.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1 (start) and 16 (windows) of shared/jobs.md.
/// </summary>
public class StartTests
{
	//---------------------------------------------------------------------------------------
	[Fact]
	public void StartBootsIntoTheLogoOnItsColour()
	{
		TestGame.Boot();
		Player.Wait(1);

		Assert.Contains("scene: Logo", Player.Show());
		// The scene fill must carry the colour parsed from fff7f7 one second after boot.
		Assert.Equal(MyUtils.HexToColor("fff7f7"), ScenesManager.instance.fill.color);
		Assert.Equal(8, Profile.preset.levels.Length);
		Assert.Equal("english", Localizing.currentLanguage);
		Assert.Equal("A small independent studio", (string)Strings.Get("Company"));
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void EscapeAndOutsideClicksCloseTheTopWindowOnceShown()
	{
		TestGame.BootToLobby();
		// A second manager, as a reloaded first scene would bring, goes at once and the first stays.
		new GameObject("WindowsManager").AddComponent<WindowsManager>();

		// Escape with no window asks to quit; Escape during the show animation is ignored.
		Player.Key("Escape");
		Assert.Equal("ConfirmDialog", WindowsManager.GetOpenedWindows().Single().type);
		Window dialog = WindowsManager.ShowWindow("MessageDialog");
		Player.Key("Escape");
		Assert.Equal(2, WindowsManager.openedWindowsCount);

		// Once its show animation is over, Escape closes only the top MessageDialog. Half a second
		// later its object is destroyed, which Unity's overloaded == reports as null.
		Player.Wait(0.5f);
		Player.Key("Escape");
		Assert.Equal("ConfirmDialog", WindowsManager.GetOpenedWindows().Single().type);
		Player.Wait(0.5f);
		Assert.True(dialog == null);

		// An outside click on the remaining ConfirmDialog closes it and leaves no window open.
		Player.Click("ConfirmDialog", "OnOutsideClick");
		Player.Wait(0.5f);
		Assert.True(WindowsManager.isAllWindowsClosed);
	}

	//---------------------------------------------------------------------------------------
	[Fact]
	public void ConsentWindowClosesOutsideOnlyWhenOpenedFromSettings()
	{
		TestGame.BootToLobby();

		// With false, Escape must leave AppodealWindow open, and Yes replaces it with
		// AppodealAnswerWindow.
		AdsManager.ChangeAppodealGDPR(false);
		Player.Wait(0.5f);
		Player.Key("Escape");
		Player.Wait(0.5f);
		Assert.True(WindowsManager.IsWindowOpened("AppodealWindow"));
		Player.Click("AppodealWindow", "OnYesButtonClick");
		Player.Wait(0.5f);
		Assert.False(WindowsManager.IsWindowOpened("AppodealWindow"));
		Assert.True(WindowsManager.IsWindowOpened("AppodealAnswerWindow"));
		Player.Click("AppodealAnswerWindow", "OnOkButtonClick");
		Player.Wait(0.5f);

		// With true, the same Escape must close the consent window and leave nothing open.
		AdsManager.ChangeAppodealGDPR(true);
		Player.Wait(0.5f);
		Player.Key("Escape");
		Player.Wait(0.5f);
		Assert.True(WindowsManager.isAllWindowsClosed);
	}
}
