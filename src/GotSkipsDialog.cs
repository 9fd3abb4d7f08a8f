/*
 * Tells the player how many skips they received, filling a localized message with the count and a
 * matching word form.
 */
using UnityEngine;
using UnityEngine.UI;

public class GotSkipsDialog : MaskedWindow {

	[Space] public Text messageLabel;
	public GameObject okButton;

	/// <summary>
	/// Read once in Start, so it must be set before the window's first frame.
	/// </summary>
	[HideInInspector] public int skipsCount;

	protected override void Start() {
		base.Start();
		
		mask.transform.position = messageLabel.transform.position;

		// GetNumericEnding chooses one of the three localized word forms for skipsCount; the
		// format string then gets the count as argument 0 and that word as argument 1.
		string text = MyUtils.GetNumericEnding(skipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));
		messageLabel.text = string.Format(Strings.Get("GotSkipsDialog_Message"), skipsCount, text);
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
