using UnityEngine;
using SimpleJSON;

/// <summary>
/// The game's texts, from Resources/Strings/strings.json: {"Key": {"english": "..", "russian": ".."}}.
/// </summary>
public static class Strings
{
	//===========================================================================================
	private static JSONNode strings;

	//===========================================================================================
	public static LocalizedString Get(string key)
	{
		// The file is read on first use. An unknown key gives an empty string.
		if ((object)strings == null)
		{
			TextAsset file = Resources.Load<TextAsset>("Strings/strings");
			strings = JSON.Parse(file.text);
		}

		return new LocalizedString(strings[key]);
	}
}
