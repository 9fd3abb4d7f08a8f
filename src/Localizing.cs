using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The language of every text. The choice is saved, and screens that show text listen to
/// OnLanguageChange to relabel themselves.
/// </summary>
public static class Localizing
{
	//===========================================================================================
	public static System.Action OnLanguageChange;

	public static List<string> availableLanguages = new List<string> { "english", "russian" };

	private const string prefsKey = "Language";
	private static string mCurrentLanguage = "english";

	//===========================================================================================
	public static void Init()
	{
		// The saved language, else english.
		mCurrentLanguage = PlayerPrefs.GetString(prefsKey, "english");
	}

	//-------------------------------------------------------------------------------------------
	public static string currentLanguage
	{
		get { return mCurrentLanguage; }
		set
		{
			mCurrentLanguage = value;
			PlayerPrefs.SetString(prefsKey, value);
			PlayerPrefs.Save();

			if (OnLanguageChange != null) OnLanguageChange();
		}
	}
}
