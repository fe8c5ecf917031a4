/// <summary>
/// How a part or a group of parts is drawn: with its own materials, as a see-through ghost
/// showing where it belongs, or not at all.
/// </summary>
public enum E_ShowStyle
{
	Normal,
	Ghost,
	Hide
}
