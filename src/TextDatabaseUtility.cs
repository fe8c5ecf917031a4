/// <summary>
/// The list of languages offered to the player: every GameLanguage in its order, Auto first.
/// </summary>
public static class TextDatabaseUtility
{
	/// <summary>
	/// The position of the language in the list; without Auto the list starts at English.
	/// </summary>
	public static int GetIndexOfLanguage(GameLanguage language, bool withAuto)
	{
		return withAuto ? (int)language : (int)language - 1;
	}

	/// <summary>
	/// The language at a position of the list with Auto.
	/// </summary>
	public static GameLanguage GetLanguageAtIndex(int index)
	{
		return (GameLanguage)index;
	}
}
