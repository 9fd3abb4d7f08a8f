using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// The game's Facebook app events.
/// </summary>
public static class FBManager
{
	//===========================================================================================
	public static void LogAdViewed()
	{
		// A rewarded video watched to the end.
		FB.LogAppEvent("AdViewed", null, null);
	}

	//-------------------------------------------------------------------------------------------
	public static void LogLevelSkipped(string levelId)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["level_id"] = levelId;
		FB.LogAppEvent("LevelSkipped", null, parameters);
	}
}
