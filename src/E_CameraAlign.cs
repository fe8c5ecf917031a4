/// <summary>
/// Preset directions of the orbit camera. Custom is the player's own view and comes right before
/// Left; the presets are consecutive, since E_CameraAlignExtension steps through them by one. The
/// value doubles as the text id of the preset's label (ToTextID).
/// </summary>
public enum E_CameraAlign
{
	Custom,
	Left,
	Front,
	Right,
	Back,
	Top,
	Bottom
}
