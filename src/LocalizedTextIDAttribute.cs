/// <summary>
/// Marks an int field that holds a TextDatabase id, so the inspector can show the text.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public sealed class LocalizedTextIDAttribute : System.Attribute
{
	public readonly bool showText;

	public LocalizedTextIDAttribute() : this(true)
	{
	}

	public LocalizedTextIDAttribute(bool showText)
	{
		this.showText = showText;
	}
}
