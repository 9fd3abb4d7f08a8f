/*
 * A language choice button that shows the language's localized name and passes itself to OnSelect
 * when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LanguagesWindowButton : MonoBehaviour {

	public Action<LanguagesWindowButton> OnSelect;

	public Image icon;
	public Text		label;

	[HideInInspector] public string language = string.Empty;

	private void Start() {
		// With no language assigned, Start returns and the label keeps its template text.
		if (string.IsNullOrEmpty(language)) {
			return;
		}

		// Looks up this language's entry in the values of the LanguageName string.
		label.text = Strings.Get("LanguageName").values[language];
	}

	public void OnButtonClick() {
		if (OnSelect != null) {
			OnSelect(this);
		}
	}
}
