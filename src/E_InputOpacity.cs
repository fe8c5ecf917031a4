/// <summary>
/// Whether a GUI node stops input. An opaque view swallows a touch that starts inside it and hits no
/// widget; a transparent widget passes the events it handled on to the controls behind it.
/// </summary>
public enum E_InputOpacity
{
	Opaque,
	Transparent
}
