//===================================================================================================================================
/// <summary>
/// A tutorial's "k": 0 hand, 1 start message, 2 double tap.
/// </summary>
public enum TutorialKind
{
	Hand,
	StartMessage,
	DoubleTap
}
