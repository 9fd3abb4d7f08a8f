/*
 * Pause menu that shows the current episode and level, toggles sound, and offers exit, continue
 * and, for opened levels, skipping. Exit and replay load a scene after recording the pressed
 * button's position with ScenesManager. Skip opens the skip window on top after disabling this
 * window's masked materials, and restores them when that window finishes hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseWindow : MaskedWindow {

	public RectTransform container;
	[Space] public Text		episodeLabel;
	public Text		episodeTitle;
	public Text		levelLabel;
	public Text		skipButtonLabel;
	[Space] public GameObject	exitButton;
	public GameObject	replayButton;
	public GameObject	soundOnButton;
	public GameObject	soundOffButton;
	public GameObject	continueButton;
	public GameObject	skipButton;

	protected override void Start() {
		base.Start();

		// Set after Awake has already scaled the mask to 2, so it affects only the hide tween's
		// end size.
		minScale = 3;

		mask.transform.position = episodeTitle.transform.position;

		// The episode is chosen by the current levels list page index, used as an index into
		// Info.episodes.
		EpisodeInfo episode = Info.episodes[Profile.currentLevelsList.pageIndex];
		episodeLabel.text = string.Format(Strings.Get("LevelsList_Episode"), episode.id);
		string eTitle = episode.title;
		episodeTitle.text = eTitle.ToUpper();

		int levelIdx = Info.GetLevelIndexInEpisode(Profile.currentLevel.id);
		LevelIdInfo level = Info.GetLevel(Profile.currentLevel.id);
		// The in-episode index is zero-based, so the label shows index plus one; index 0 displays
		// as level 1.
		levelLabel.text = string.Format(Strings.Get("Level_Title"), levelIdx + 1, level.title);

		replayButton.SetActive(false);
		UpdateButtons();

		skipButtonLabel.text = Strings.Get("PauseWindow_SkipLevel");

		// For any level not in the OPENED state the skip option is dropped and the container loses
		// 240 units of height to close the gap.
		if (Profile.currentLevel.state != LevelState.OPENED) {
			RectTransformUtils.SetHeight(container, RectTransformUtils.GetHeight(container) - 240);
			skipButton.SetActive(false);
		}
	}

	protected override void ShowWindowComplete() {
		base.ShowWindowComplete();

		mask.transform.position = continueButton.transform.position;
	}

	public void OnExitButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		ScenesManager.SetLastTouchPosition(exitButton.transform.position);
		ScenesManager.LoadScene("LevelsList");
	}

	private void UpdateButtons() {
		// Exactly one of the two sound buttons is active, matching the current setting.
		soundOnButton.SetActive(SoundManager.soundEnabled);
		soundOffButton.SetActive(!SoundManager.soundEnabled);
	}
	
	public void OnSoundButtonClick() {
		// Flips the setting before refreshing the buttons, so they show the new state.
		SoundManager.soundEnabled = !SoundManager.soundEnabled;

		UpdateButtons();

		SoundManager.PlaySoundFX("button_tap");
	}
	
	public void OnReplayButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		ScenesManager.SetLastTouchPosition(replayButton.transform.position);
		ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
	}

	public void OnContinueButtonClick() {
		SoundManager.PlaySoundFX("button_tap");

		mask.transform.position = continueButton.transform.position;

		Close();
	}

	public void OnSkipButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		
		// Masked materials are switched off before the skip window opens over this one, and the
		// hide-complete handler switches them back on.
		DisableMask();
		Window window = WindowsManager.ShowWindow("SkipWindow", false);
		window.OnHideComplete += (Window win) => EnableMask();
	}
}
