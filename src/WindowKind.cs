//===================================================================================================================================
/// <summary>
/// The layer WindowsManager puts a window on: windows below, dialogs above.
/// </summary>
public enum WindowKind
{
	Window,
	Dialog
}
