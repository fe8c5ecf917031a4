using UnityEngine;

namespace RegionalizableText
{
	public static class GameLanguageExtension
	{
		/// <summary>
		/// The game language for the device's system language; a language the game has no texts
		/// for falls back to English.
		/// </summary>
		public static GameLanguage ToGameLanguage(this SystemLanguage language)
		{
			switch (language)
			{
				case SystemLanguage.English:    return GameLanguage.English;
				case SystemLanguage.German:     return GameLanguage.German;
				case SystemLanguage.French:     return GameLanguage.French;
				case SystemLanguage.Italian:    return GameLanguage.Italian;
				case SystemLanguage.Spanish:    return GameLanguage.Spanish;
				case SystemLanguage.Portuguese: return GameLanguage.Portuguese;
				case SystemLanguage.Russian:    return GameLanguage.Russian;
				case SystemLanguage.Japanese:   return GameLanguage.Japanese;
				case SystemLanguage.Chinese:    return GameLanguage.Chinese;
				case SystemLanguage.Korean:     return GameLanguage.Korean;
				case SystemLanguage.Czech:      return GameLanguage.Czech;
				default:                        return GameLanguage.English;
			}
		}
	}
}
