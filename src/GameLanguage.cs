/// <summary>
/// The languages of the texts. Stored as an int in GameSave.Language, where a missing key reads
/// as 0, so Auto (follow the system language) comes first and the order must stay as it is.
/// </summary>
public enum GameLanguage
{
	Auto = 0,
	English,
	German,
	French,
	Italian,
	Spanish,
	Portuguese,
	Russian,
	Japanese,
	Chinese,
	Korean,
	Czech,
}
