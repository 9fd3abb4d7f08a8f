/*
 * Keeps one level's id, its loaded info and its progress state. The state is read from PlayerPrefs
 * when the profile is built and written back whenever it changes, under a key made from the id, so
 * each level keeps its own saved state.
 */
using UnityEngine;

//===================================================================================================================================
public class LevelProfile
{
	//---------------------------------------------------------------------------------------
	public string id;
	/// <summary>
	/// Null until LevelsListProfile.LoadLevelInfo loads it (Lobby sets it for the logo).
	/// </summary>
	public LevelInfo info;

	LevelState _state;

	//---------------------------------------------------------------------------------------
	public LevelProfile(string id)
	{
		this.id = id;
		// A level with no saved value starts as NotStarted.
		_state = (LevelState)PlayerPrefs.GetInt(stateKey, (int)LevelState.NotStarted);
	}

	//---------------------------------------------------------------------------------------
	string stateKey
	{
		// For example, id "5" gives the key "level_5_state".
		get { return "level_" + id + "_state"; }
	}

	//---------------------------------------------------------------------------------------
	public LevelState state
	{
		get { return _state; }
		set
		{
			// Saved at once, so progress outlives a restart.
			if (_state == value) return;
			_state = value;
			PlayerPrefs.SetInt(stateKey, (int)value);
			PlayerPrefs.Save();
		}
	}
}
