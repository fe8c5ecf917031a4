/// <summary>
/// The model's axis of symmetry (in its own space), along which a sticker can be mirrored. None
/// when the model has no symmetry.
/// </summary>
public enum E_AxisOfSymmetry
{
	None,
	X,
	Y,
	Z
}
