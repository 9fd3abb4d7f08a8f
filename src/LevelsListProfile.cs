using UnityEngine;
using SimpleJSON;

//===================================================================================================================================
public class LevelsListProfile
{
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// A profile per level of Info in general order: levels[0] is the first level.
	/// </summary>
	public LevelProfile[] levels;
	/// <summary>
	/// The index of the episode on show.
	/// </summary>
	public int pageIndex;

	//---------------------------------------------------------------------------------------
	public LevelsListProfile()
	{
		levels = new LevelProfile[Info.levelsCount];
		for (int i=0; i<levels.Length; i++)
		{
			levels[i] = new LevelProfile(Info.GetLevelByGeneralIndex(i).id);
		}
	}

	//---------------------------------------------------------------------------------------
	public LevelProfile GetLevel(string id)
	{
		for (int i=0; i<levels.Length; i++)
		{
			if (levels[i].id == id) return levels[i];
		}
		return null;
	}

	//---------------------------------------------------------------------------------------
	public void LoadLevelInfo(string id)
	{
		// Loaded once: the level's json and shapes sit in Levels/<episode path>/<level path>/.
		LevelProfile level = GetLevel(id);
		if (level.info != null) return;

		string path = "Levels/" + Info.GetLevelPath(id);
		TextAsset file = Resources.Load<TextAsset>(path + "/level");
		JSONNode jsonNode = JSON.Parse(file.ToString());
		level.info = new LevelInfo(path, jsonNode);
	}
}
