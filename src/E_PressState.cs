/// <summary>
/// State of one press (mouse button or finger) in a frame: Down and Up on the first and last frame,
/// Pressed while held.
/// </summary>
public enum E_PressState
{
	None,
	Down,
	Up,
	Pressed
}
