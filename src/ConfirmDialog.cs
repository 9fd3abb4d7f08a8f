/*
 * A yes/no dialog whose text and close behavior are set by the caller before it starts. Each
 * button moves the mask onto itself, closes the window if its flag allows, then invokes its
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ConfirmDialog : MaskedWindow {

	public Action OnNo;
	public Action OnYes;

	[Space] public Text		messageLabel;
	[Space] public GameObject	noButton;
	public GameObject	yesButton;

	[HideInInspector] public string message;
	/// <summary>
	/// With a flag set to false, that button leaves the dialog open and only fires its callback.
	/// </summary>
	[HideInInspector] public bool closeOnNo = true;
	[HideInInspector] public bool closeOnYes = true;

	protected override void Start() {
		base.Start();
		
		mask.transform.position = messageLabel.transform.position;

		// Read in Start, so message must be assigned after instantiation and before the first
		// frame; a later change is not shown.
		messageLabel.text = message;
	}

	protected override void ShowWindowComplete() {
		base.ShowWindowComplete();

		// After the reveal the mask sits on the no button, where a hide that starts elsewhere
		// shrinks toward.
		mask.transform.position = noButton.transform.position;
	}

	public void OnNoButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		mask.transform.position = noButton.transform.position;
		
		if (closeOnNo) {
			Close();
		}

		if (OnNo != null) {
			OnNo();
		}
	}

	public void OnYesButtonClick() {
		SoundManager.PlaySoundFX("button_tap");
		mask.transform.position = yesButton.transform.position;
		
		if (closeOnYes) {
			Close();
		}

		if (OnYes != null) {
			OnYes();
		}
	}
}
