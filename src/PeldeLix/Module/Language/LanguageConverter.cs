/*
 * Maps the device language reported by Unity to a short language code, using one of two lookup
 * tables. The first table holds only French and English, and the second covers many languages.
 * Both tables are built together on the first lookup that finds the requested table still null,
 * and they are kept for the rest of the run. A language missing from the requested table falls
 * back to its English entry, so every call returns a code as long as English stays in both tables.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PeldeLix.Module.Language
{
	public static class LanguageConverter
	{
		/// <summary>
		/// Two-entry table holding only French and English; every other device language resolves to
		/// "en" through the English fallback.
		/// </summary>
		static Dictionary<SystemLanguage, string> supportedLanguageByBack;
		/// <summary>
		/// Wider table; it also maps SystemLanguage.Unknown to "en", so an unrecognised device
		/// language is found by a direct hit rather than by the fallback.
		/// </summary>
		static Dictionary<SystemLanguage, string> supportedLanguageLocal;

		public static SystemLanguage SystemLanguage
		{
			get { return Application.systemLanguage; }
		}

		/// <summary>
		/// Languages are set by country code
		/// </summary>
		/// <returns>The system language formated to country code.</returns>
		public static string GetSystemLanguageFormatedForBack()
		{
			// Passing false selects the two-entry table, so for example a German device gets "en"
			// here.
			return GetFromDictionnary(false);
		}

		public static string GetSystemLanguageFormated()
		{
			// Passing true selects the wider table, so the same German device gets "de".
			return GetFromDictionnary(true);
		}

		private static string GetFromDictionnary(bool local)
		{
			SystemLanguage sysLang = SystemLanguage;
			string lang = null;
			// Only the requested table is null-checked, but Initialize rebuilds both tables, so
			// they are created together.
			if(GetDictionary(local) == null)
				Initialize();
			// When the language has no entry, the English entry is read instead; a table without
			// English would make this indexer throw KeyNotFoundException.
			if(!GetDictionary(local).TryGetValue(sysLang, out lang))
				return GetDictionary(local)[SystemLanguage.English];
			return lang;
		}

		private static Dictionary<SystemLanguage, string> GetDictionary(bool local)
		{
			return local ? supportedLanguageLocal : supportedLanguageByBack;
		}

		private static void Initialize()
		{
			BackInit();
			LocalInit();
		}


		private static void BackInit()
		{
			supportedLanguageByBack = new Dictionary<SystemLanguage, string>();
			supportedLanguageByBack[SystemLanguage.French] = "fr";
			supportedLanguageByBack[SystemLanguage.English] = "en";
				
		}

		private static void LocalInit()
		{

			supportedLanguageLocal = new Dictionary<SystemLanguage, string>();
			supportedLanguageLocal[SystemLanguage.Afrikaans] = "af";
			supportedLanguageLocal[SystemLanguage.Arabic] = "ar";
			supportedLanguageLocal[SystemLanguage.Basque] = "eu";
			supportedLanguageLocal[SystemLanguage.Belarusian] = "by";
			supportedLanguageLocal[SystemLanguage.Bulgarian] = "bg";
			supportedLanguageLocal[SystemLanguage.Catalan] = "ca";
			supportedLanguageLocal[SystemLanguage.Chinese] = "zh";
			supportedLanguageLocal[SystemLanguage.Czech] = "cs";
			supportedLanguageLocal[SystemLanguage.Danish] = "da";
			supportedLanguageLocal[SystemLanguage.Dutch] = "nl";
			supportedLanguageLocal[SystemLanguage.English] = "en";
			supportedLanguageLocal[SystemLanguage.Estonian] = "et";
			supportedLanguageLocal[SystemLanguage.Faroese] = "fo";
			supportedLanguageLocal[SystemLanguage.Finnish] = "fi";
			supportedLanguageLocal[SystemLanguage.French] = "fr";
			supportedLanguageLocal[SystemLanguage.German] = "de";
			supportedLanguageLocal[SystemLanguage.Greek] = "el";
			supportedLanguageLocal[SystemLanguage.Hebrew] = "iw";
			supportedLanguageLocal[SystemLanguage.Hungarian] = "hu";
			supportedLanguageLocal[SystemLanguage.Icelandic] = "is";
			supportedLanguageLocal[SystemLanguage.Indonesian] = "in";
			supportedLanguageLocal[SystemLanguage.Italian] = "it";
			supportedLanguageLocal[SystemLanguage.Japanese] = "ja";
			supportedLanguageLocal[SystemLanguage.Korean] = "ko";
			supportedLanguageLocal[SystemLanguage.Latvian] = "lv";
			supportedLanguageLocal[SystemLanguage.Lithuanian] = "lt";
			supportedLanguageLocal[SystemLanguage.Norwegian] = "no";
			supportedLanguageLocal[SystemLanguage.Polish] = "pl";
			supportedLanguageLocal[SystemLanguage.Portuguese] = "pt";
			supportedLanguageLocal[SystemLanguage.Romanian] = "ro";
			supportedLanguageLocal[SystemLanguage.Russian] = "ru";
			supportedLanguageLocal[SystemLanguage.SerboCroatian] = "sh";
			supportedLanguageLocal[SystemLanguage.Slovak] = "sk";
			supportedLanguageLocal[SystemLanguage.Slovenian] = "sl";
			supportedLanguageLocal[SystemLanguage.Spanish] = "es";
			supportedLanguageLocal[SystemLanguage.Swedish] = "sv";
			supportedLanguageLocal[SystemLanguage.Thai] = "th";
			supportedLanguageLocal[SystemLanguage.Turkish] = "tr";
			supportedLanguageLocal[SystemLanguage.Ukrainian] = "uk";
			supportedLanguageLocal[SystemLanguage.Unknown] = "en";
			supportedLanguageLocal[SystemLanguage.Vietnamese] = "vi";

		}
	}

}
