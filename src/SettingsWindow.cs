/*
 * Runs the settings panel on top of MaskedWindow. At start it places the mask and sets paired
 * on/off button objects from the sound, colorblind and GDPR state. It also fills the language
 * label and icon, and stays subscribed to language changes until destroyed. Every click handler
 * returns early once menuEnabled is false, and only the colorblind toggle clears it. Handlers that
 * open another window first call DisableMask, then call EnableMask from that window's
 * OnHideComplete, so the mask returns only after the child window has finished hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : MaskedWindow
{
	[Space]
	public Transform maskPosition;

	public Text languageLabel;
	public Image languageIcon;

	public GameObject soundOnButton;
	public GameObject soundOffButton;

	public GameObject languageButton;

	public GameObject resetButton;
	public GameObject openAllButton;

	public GameObject colorblindOnButton;
	public GameObject colorblindOffButton;

	public GameObject appodealGDPROnButton;
	public GameObject appodealGDPROffButton;

	/// <summary>
	/// Cleared only by the colorblind toggle, so later taps are ignored while the scene reload it
	/// starts is under way.
	/// </summary>
	private bool menuEnabled = true;

	protected override void Start ()
	{
		base.Start();

		this.minScale = 3.0f;
		mask.transform.position = maskPosition.position;

		colorblindOnButton.SetActive(!Profile.colorblindMode);
		colorblindOffButton.SetActive(Profile.colorblindMode);

		// Both GDPR buttons stay hidden outside the EU; inside it, exactly one shows, chosen by
		// appodealGdpr.
		appodealGDPROnButton.SetActive(AdsManager.euCountry && AdsManager.appodealGdpr);
		appodealGDPROffButton.SetActive(AdsManager.euCountry && !AdsManager.appodealGdpr);

		// Called once directly so the label and icon are filled before any language change event
		// arrives.
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;

		UpdateButtons();

		// The reset and complete-all buttons are hidden at start whatever the profile state.
		resetButton.SetActive(false);
		openAllButton.SetActive(false);
	}

	protected override void OnDestroy ()
	{
		// The event is static, so a destroyed window left subscribed would still be called on the
		// next language change.
		Localizing.OnLanguageChange -= OnLanguageChange;

		base.OnDestroy();
	}

	#region MY_METHODS

	private void OnLanguageChange ()
	{
		// The sprite name is built from the enum value's name; for example, a value named english
		// loads Windows/LanguagesWindow/language_english.
		string languageName = "language_" + Localizing.currentLanguage.ToString();
		Sprite languageSprite = Resources.Load<Sprite>("Windows/LanguagesWindow/" + languageName);
		languageIcon.sprite = languageSprite;

		// Upper-cases only the first character of the enum name, so english is shown as English.
		languageLabel.text = Localizing.currentLanguage.ToString().Substring(0, 1).ToUpper() + Localizing.currentLanguage.ToString().Substring(1);
	}

	private void UpdateButtons ()
	{
		soundOnButton.SetActive(SoundManager.soundEnabled);
		soundOffButton.SetActive(!SoundManager.soundEnabled);
	}

	#endregion

	#region LISTENERS

	public void OnSoundButtonClick ()
	{
		if (!menuEnabled) return;

		SoundManager.soundEnabled = !SoundManager.soundEnabled;
		UpdateButtons();

		SoundManager.PlaySoundFX("button_tap");
	}

	public void OnLanguageButtonClick ()
	{
		if (!menuEnabled) return;

		SoundManager.PlaySoundFX("button_tap");

		DisableMask();
		
		Window languageWindow = WindowsManager.ShowWindow("LanguagesWindow");
		languageWindow.OnHideComplete += (Window win) => {
			EnableMask();
		};
	}

	public void OnResetButtonClick ()
	{
		if (!menuEnabled) return;

		SoundManager.PlaySoundFX("button_tap");

		DisableMask();

		ConfirmDialog dialog = (ConfirmDialog) WindowsManager.ShowWindow("ConfirmDialog");
		dialog.message = Strings.Get("ResetProgress_Message");
		// Keeps the dialog open on Yes; the Yes handler reads yesButton's position as the touch
		// point before loading the Lobby scene.
		dialog.closeOnYes = false;
		dialog.OnYes += () => {
			Profile.Reset();
			ScenesManager.SetLastTouchPosition(dialog.yesButton.transform.position);
			ScenesManager.LoadScene("Lobby");
		};
		dialog.OnHideComplete += (Window win) => {
			EnableMask();
		};
	}

	public void OnCompleteAllButtonClick ()
	{
		if (!menuEnabled) return;

		SoundManager.PlaySoundFX("button_tap");

		DisableMask();

		ConfirmDialog dialog = (ConfirmDialog) WindowsManager.ShowWindow("ConfirmDialog");
		dialog.message = Strings.Get("CompleteAllLevels_Message");
		dialog.closeOnYes = false;
		dialog.OnYes += () => {
			Profile.CompleteAll();
			ScenesManager.SetLastTouchPosition(dialog.yesButton.transform.position);
			ScenesManager.LoadScene("Lobby");
		};
		dialog.OnHideComplete += (Window win) => {
			EnableMask();
		};
	}

	public void OnColorblindButtonClick ()
	{
		if (!menuEnabled) return;

		// Set before the reload so a second tap cannot flip the mode back while the scene is
		// loading.
		menuEnabled = false;

		SoundManager.PlaySoundFX("button_tap");

		Profile.colorblindMode = !Profile.colorblindMode;

		ScenesManager.SetLastTouchPosition(Vector3.zero);
		// Reloads the scene that is already open instead of updating the buttons in place.
		ScenesManager.LoadScene(ScenesManager.currentScene);
	}

	public void OnAppodealButtonClick ()
    {
		if (!menuEnabled) return;

		SoundManager.PlaySoundFX("button_tap");

		Close();
		// The GDPR change is requested only after this window has finished hiding, through its own
		// OnHideComplete.
		OnHideComplete += (Window window) => {
			AdsManager.ChangeAppodealGDPR(true);
		};
	}

	#endregion
}
