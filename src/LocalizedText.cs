/// <summary>
/// A serialized TextDatabase id; reads and writes as a plain int.
/// </summary>
[System.Serializable]
public struct LocalizedText
{
	public int m_TextID;

	public LocalizedText(int textID)
	{
		m_TextID = textID;
	}

	public static implicit operator LocalizedText(int textID)
	{
		return new LocalizedText(textID);
	}

	public static implicit operator int(LocalizedText text)
	{
		return text.m_TextID;
	}
}
