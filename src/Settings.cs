/// <summary>
/// Addresses the game opens. The real ones are not known here, so these are placeholders to fill
/// in before release.
/// </summary>
public static class Settings
{
	//===========================================================================================
	public static string moreGamesUrl = "YOUR_MORE_GAMES_URL";
	public static string googlePlayUrl = "YOUR_STORE_PAGE_URL";
}
