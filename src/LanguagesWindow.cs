/*
 * Builds one button per available language by cloning a hidden template. Picking a button sets the
 * current language and closes the window with the mask centered on that button.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguagesWindow : MaskedWindow {

	[Space] public Transform maskPosition;
	public GameObject sourceButton;

	private List<LanguagesWindowButton> buttons;

	protected override void Start() {
		base.Start();
		
		minScale = 3;

		mask.transform.position = maskPosition.position;

		// The template stays inactive; each clone is activated after copying, so only the clones
		// show.
		sourceButton.SetActive(false);

		buttons = new List<LanguagesWindowButton>();

		for (int i = 0; i < Localizing.availableLanguages.Count; i++) {
			GameObject button = Instantiate(sourceButton);
			button.name = "Button" + i;
			// Passing false keeps the clone's local layout values under the shared parent instead
			// of preserving its world position.
			button.transform.SetParent(sourceButton.transform.parent, false);
			button.SetActive(true);

			LanguagesWindowButton languageButton = button.GetComponent<LanguagesWindowButton>();
			// Assigned right after Instantiate, before the clone's Start runs, so the button's
			// label lookup sees the language.
			languageButton.language = Localizing.availableLanguages[i];
			languageButton.OnSelect += OnButtonSelect;
			
			buttons.Add(languageButton);
		}
	}

	private void OnButtonSelect(LanguagesWindowButton button) {
		SoundManager.PlaySoundFX("button_tap");

		Localizing.currentLanguage = button.language;

		// Moves the mask onto the chosen button so the closing shrink centers on it.
		mask.transform.position = button.transform.position;
		Close();
	}
}
