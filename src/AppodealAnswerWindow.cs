/*
 * Shows a message with a single OK button: the reveal mask starts over the message text and moves
 * to the OK button once the show animation ends, so the closing shrink centers there.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppodealAnswerWindow : MaskedWindow {

	[Space] public Text message;
	[Space] public GameObject okButton;

	protected override void Start() {
		base.Start();
		
		mask.transform.position = message.transform.position;
	}

	protected override void ShowWindowComplete() {
		base.ShowWindowComplete();

		mask.transform.position = okButton.transform.position;
	}

	public void OnOkButtonClick() {
		SoundManager.PlaySoundFX("button_tap");

		Close();
	}
}
