using UnityEngine;

/// <summary>
/// Plays the short sound effects through one AudioSource on a kept object. Whether sound is on
/// is saved.
/// </summary>
public static class SoundManager
{
	//===========================================================================================
	private const string prefsKey = "SoundEnabled";
	private static bool mSoundEnabled = true;
	private static AudioSource source;

	//===========================================================================================
	public static void Init()
	{
		// Sound is on until the player turns it off.
		mSoundEnabled = !PlayerPrefs.HasKey(prefsKey) || PlayerPrefs.GetInt(prefsKey) == 1;
		GetSource();
	}

	//-------------------------------------------------------------------------------------------
	public static bool soundEnabled
	{
		get { return mSoundEnabled; }
		set
		{
			mSoundEnabled = value;
			PlayerPrefs.SetInt(prefsKey, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	//-------------------------------------------------------------------------------------------
	public static void PlaySoundFX(string name)
	{
		if (!mSoundEnabled) return;

		// The clip is Resources/Sounds/<name>; a missing one is skipped.
		AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
		if (clip == null) return;

		GetSource().PlayOneShot(clip);
	}

	//-------------------------------------------------------------------------------------------
	private static AudioSource GetSource()
	{
		// Made once and kept across scenes; made again if something destroyed it.
		if (source == null)
		{
			GameObject go = new GameObject("SoundManager");
			Object.DontDestroyOnLoad(go);
			source = go.AddComponent<AudioSource>();
		}
		return source;
	}
}
