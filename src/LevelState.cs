//===================================================================================================================================
/// <summary>
/// A level's progress. Saved as its int value, so the order must not change.
/// </summary>
public enum LevelState
{
	NotStarted,
	// Played at least once, not won yet.
	OPENED,
	Skipped,
	Completed
}
