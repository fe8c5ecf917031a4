/// <summary>
/// Source of TextDatabase's texts: hands over the table of one language.
/// </summary>
public abstract class TextDatabaseDataProvider
{
	/// <summary>
	/// The texts of the language, or null when there are none.
	/// </summary>
	public abstract TextDatabase.Record[] Load(GameLanguage language);
}
