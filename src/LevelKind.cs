//===================================================================================================================================
/// <summary>
/// The kind a level's "k" names. The data carries no "k", so every level keeps the default.
/// </summary>
public enum LevelKind
{
	Normal
}
