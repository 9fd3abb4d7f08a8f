/*
 * A yes/no consent window that reports the user's choice through the OnYes and OnNo callbacks.
 * Clicking outside closes it only when it was opened from settings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AppodealWindow : MaskedWindow {

	public Action OnYes;
	public Action OnNo;

	[Space] public Text message;
	[Space] public GameObject noButton;
	public GameObject yesButton;

	[HideInInspector] public bool openFromSettings;

	protected override void Start() {
		base.Start();
		
		// Raised after Awake has already scaled the mask to the base minScale of 2, so this
		// changes only the size the hide tween shrinks the mask to.
		minScale = 3;

		mask.transform.position = message.transform.position;
	}

	public override void OnOutsideClick() {
		// When not opened from settings, outside clicks are ignored, so the user must pick yes or
		// no.
		if (openFromSettings) {
			base.OnOutsideClick();
		}		
	}
	
	public void OnLearnMoreLinkClick() {
		Application.OpenURL("https://gdpr-info.eu/");
	}

	public void OnNoButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		mask.transform.position = noButton.transform.position;
		
		// Close starts the hide before the callback runs, and the mask was first moved onto the
		// pressed button so the shrink centers on it.
		Close();

		if (OnNo != null) {
			OnNo();
		}
	}

	public void OnYesButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		mask.transform.position = yesButton.transform.position;
		
		Close();

		if (OnYes != null) {
			OnYes();
		}
	}
}
