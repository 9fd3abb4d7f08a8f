/*
 * Holds the player's progress as static state. Init builds preset with one LevelProfile per level
 * of Info, points currentLevelsList at it, and reads skips, colour-blind mode and the review flag
 * from PlayerPrefs. The setters for those three write straight back to PlayerPrefs and save. Level
 * states live in the LevelProfile objects, and lastLevel, the first level neither completed nor
 * skipped, bounds which levels IsLevelLocked opens.
 */
using UnityEngine;

//===================================================================================================================================
public static class Profile
{
	//---------------------------------------------------------------------------------------
	const int startSkipsCount = 3;

	/// <summary>
	/// Raised by the skipsCount setter, which Reset also goes through.
	/// </summary>
	public static System.Action OnSkipsCountChange;

	public static LevelProfile currentLevel;
	/// <summary>
	/// After Init this is the same object as preset; nextLevel and the level screens read levels
	/// from it.
	/// </summary>
	public static LevelsListProfile currentLevelsList;
	/// <summary>
	/// Every level with its saved progress.
	/// </summary>
	public static LevelsListProfile preset;

	static int _skipsCount;
	static bool _colorblindMode;
	static bool _reviewNeverShowAgain;

	//-----------------------------------------------------------------------------------------------------------------------------
	public static void Init()
	{
		// Needs Info.Init first: preset holds a level per level of Info.
		preset = new LevelsListProfile();
		currentLevelsList = preset;
		currentLevel = null;

		// A first run starts with 3 skips; the flags are stored as 1 for on and 0 for off.
		_skipsCount = PlayerPrefs.GetInt("skips_count", startSkipsCount);
		_colorblindMode = PlayerPrefs.GetInt("colorblind_mode", 0) == 1;
		_reviewNeverShowAgain = PlayerPrefs.GetInt("review_never_show_again", 0) == 1;
	}

	//---------------------------------------------------------------------------------------
	public static int skipsCount
	{
		get { return _skipsCount; }
		set
		{
			_skipsCount = value;
			PlayerPrefs.SetInt("skips_count", value);
			PlayerPrefs.Save();
			// Raised after saving, so listeners read the new value.
			if (OnSkipsCountChange != null) OnSkipsCountChange();
		}
	}

	//---------------------------------------------------------------------------------------
	public static bool colorblindMode
	{
		get { return _colorblindMode; }
		set
		{
			_colorblindMode = value;
			PlayerPrefs.SetInt("colorblind_mode", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	//---------------------------------------------------------------------------------------
	public static bool reviewNeverShowAgain
	{
		get { return _reviewNeverShowAgain; }
		set
		{
			_reviewNeverShowAgain = value;
			PlayerPrefs.SetInt("review_never_show_again", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	//---------------------------------------------------------------------------------------
	public static LevelProfile lastLevel
	{
		get
		{
			// The first level in general order that is neither completed nor skipped; the last
			// level once all are.
			for (int i=0; i<preset.levels.Length; i++)
			{
				LevelState state = preset.levels[i].state;
				// For states Completed, Skipped and NotStarted, the third level is returned, and
				// IsLevelLocked then opens levels 0 to 2.
				if (state != LevelState.Completed && state != LevelState.Skipped) return preset.levels[i];
			}
			return preset.levels[preset.levels.Length - 1];
		}
	}

	//---------------------------------------------------------------------------------------
	public static LevelProfile nextLevel
	{
		// Taken from currentLevelsList, where callers then load its info. The last level leads
		// back to the first.
		get { return currentLevelsList.GetLevel(Info.GetNextLevel(currentLevel.id).id); }
	}

	//---------------------------------------------------------------------------------------
	public static bool IsLevelLocked(LevelProfile level)
	{
		// Every level up to lastLevel is open, whatever its own state.
		return Info.GetGeneralLevelIndex(level.id) > Info.GetGeneralLevelIndex(lastLevel.id);
	}

	//---------------------------------------------------------------------------------------
	public static void Reset()
	{
		for (int i=0; i<preset.levels.Length; i++)
		{
			// Reset leaves colour-blind mode and the review flag as they are.
			preset.levels[i].state = LevelState.NotStarted;
		}
		// Goes through the setter, so the count is saved and OnSkipsCountChange is raised.
		skipsCount = startSkipsCount;
	}

	//---------------------------------------------------------------------------------------
	public static void CompleteAll()
	{
		for (int i=0; i<preset.levels.Length; i++)
		{
			// Skips are left unchanged. Afterwards lastLevel gives the last level, so no level is
			// locked.
			preset.levels[i].state = LevelState.Completed;
		}
	}
}
