/*
 * Asks the player for a review with no, later and review choices. No sets the never-show-again
 * flag; review hides the window first and only after the hide completes sets that flag and opens
 * the store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviewWindow : MaskedWindow {

	[Space] public Text message;
	[Space] public GameObject noButton;
	public GameObject laterButton;
	public GameObject reviewButton;

	protected override void ShowWindow(bool immediate = false) {
		base.ShowWindow(immediate);

		// Placed after base.ShowWindow has started the tweens, in the same call, so the reveal
		// centers on the message.
		mask.transform.position = message.transform.position;
	}

	protected override void ShowWindowComplete() {
		base.ShowWindowComplete();

		mask.transform.position = laterButton.transform.position;
	}

	public void OnNoButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		Profile.reviewNeverShowAgain = true;
		mask.transform.position = noButton.transform.position;
		Close();
	}

	public void OnLaterButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		mask.transform.position = laterButton.transform.position;
		Close();
	}

	public void OnReviewButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		mask.transform.position = laterButton.transform.position;
		
		// Subscribed before hiding so the handler is in place when the hide completes.
		OnHideComplete += OnSuccessHideComplete;

		// The window hides itself through WindowsManager instead of Close.
		WindowsManager.HideWindow(this, true);
	}

	private void OnSuccessHideComplete(Window window) {
		// Unsubscribes itself first so the handler runs once per subscription.
		OnHideComplete -= OnSuccessHideComplete;

		Profile.reviewNeverShowAgain = true;
		Application.OpenURL(Settings.googlePlayUrl);
	}
}
