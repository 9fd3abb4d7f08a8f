using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A text in every language, read from a JSON node such as {"english": "..", "russian": ".."}.
/// Used as a string it gives the current language's text.
/// </summary>
public class LocalizedString
{
	//===========================================================================================
	public Dictionary<string, string> values = new Dictionary<string, string>();

	//===========================================================================================
	public LocalizedString()
	{
	}

	//-------------------------------------------------------------------------------------------
	public LocalizedString(JSONNode node)
	{
		// A missing node gives an empty string; so does a language the node leaves out.
		if (node == null) return;

		for (int i = 0; i < Localizing.availableLanguages.Count; i++)
		{
			string language = Localizing.availableLanguages[i];
			if (node[language] != null) values[language] = node[language];
		}
	}

	//===========================================================================================
	public static implicit operator string(LocalizedString s)
	{
		if (s == null) return null;

		// The current language's text, else the english one, else nothing.
		string text;
		if (s.values.TryGetValue(Localizing.currentLanguage, out text)) return text;
		if (s.values.TryGetValue("english", out text)) return text;
		return string.Empty;
	}

	//-------------------------------------------------------------------------------------------
	public override string ToString()
	{
		// string.Format takes a title as an object, so this must give the same text.
		return this;
	}
}
