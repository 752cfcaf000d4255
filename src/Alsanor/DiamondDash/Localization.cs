/*
 * Holds the language tables for the game's localization, the asset type that stores one language's
 * key-value strings, and a helper that rebuilds that asset from downloaded translations.
 * LocalizationConstants maps the Language enum to external codes, culture names, Unity
 * SystemLanguage values and charset groups. LocalizationDictionary keeps its strings in a
 * serialized entry list and builds a lookup dictionary from it on the first Localize call;
 * ClearCache discards that dictionary. LocalizationHelper.FetchRecentDict downloads one language's
 * text, parses key-value lines, normalises keys and values, turns printf placeholders into .NET
 * format items, replaces the main asset's entries and can gather every distinct character into a
 * charset list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;

using UnityEngine;
using ArabicSupport;
using Alsanor.DiamondDash.Utils;


namespace Alsanor.DiamondDash
{
	/// <summary>
	/// Static tables read by the localization code; all are public mutable statics, so a change
	/// made anywhere affects every later lookup.
	/// </summary>
	public static class LocalizationConstants
	{
		/// <summary>
		/// Explicit numbering makes the values standard 0, ja 1, zhs 3, zht 4, ko 5, ar 6 and th 7,
		/// with no member at 2.
		/// </summary>
		public enum CharsetType
		{
			standard,
			ja,
			zhs = 3,
			zht,
			ko,
			ar,
			th

		}

		/// <summary>
		/// LocalizationService stores these values as ints in PlayerPrefs, so the numbers must not
		/// change; 0 (Invalid) also means no stored choice, and no member has the value 16.
		/// </summary>
		public enum Language
		{
			Invalid		= 0,

			en			= 1, // English
			es			= 2, // Spanish
			da			= 3, // Danish - still unsupported on Facebook
			de 			= 4, // German
			fr 			= 5, // French
			it 			= 6, // Italian
			nb 			= 7, // Norwegian Bokmål - supported only in path
			pt 			= 8, // Brazilian Portuguese
			sv 			= 9, // Swedish
			ru 			= 10, // Russian
			ja 			= 11, // Japanese
			vi 			= 12, // Vietnamese
			zhs 		= 13, // Simplified Chinese
			zht 		= 14, // Traditional Chinese
			ko 			= 15, // Korean
			nl 			= 17, // Dutch
			pl 			= 18, // Polish
			th 			= 19, // Thai
			tr 			= 20, // Turkish
			uk 			= 21, // Ukrainian
			ar 			= 22, // Arabic
			Keys = 999  // Special language code that returns the keys instead of the translations.
		}

		/// <summary>
		/// Returns the language's own name for display; any value without a case, such as Invalid,
		/// falls back to its enum name, e.g. "Invalid".
		/// </summary>
		public static string LanguageKeyToFullName(Language key)
		{
			switch (key)
			{
				case LocalizationConstants.Language.en:		return "English";
				case LocalizationConstants.Language.es:		return "Español";
				case LocalizationConstants.Language.da:		return "Dansk";
				case LocalizationConstants.Language.de:		return "Deutsch";
				case LocalizationConstants.Language.fr:		return "Français";
				case LocalizationConstants.Language.it:		return "Italiano";
				case LocalizationConstants.Language.nb:		return "Norsk";
				case LocalizationConstants.Language.pt:		return "Português";
				case LocalizationConstants.Language.sv:		return "Svenska";
				case LocalizationConstants.Language.ru:		return "Pусский";
				case LocalizationConstants.Language.ja:		return "日本語";
				case LocalizationConstants.Language.vi:		return "Tiếng Việt";
				case LocalizationConstants.Language.zhs:	return "简体中文";
				case LocalizationConstants.Language.zht:	return "繁體中文";
				case LocalizationConstants.Language.ko:		return "한국어";
				case LocalizationConstants.Language.nl:		return "Nederlands";
				case LocalizationConstants.Language.pl:		return "Polski";
				case LocalizationConstants.Language.th:		return "ไทย";
				case LocalizationConstants.Language.tr:		return "Türkçe";
				case LocalizationConstants.Language.uk:		return "translate_me";
				case LocalizationConstants.Language.ar:		return "عربى";
				case LocalizationConstants.Language.Keys:	return "LOCA_KEYS";
				default:									return key.ToString();
			}
		}

		/// <summary>
		/// Relative Resources folder; GetLocalizationScriptableObject appends the enum name and
		/// "/main", and LoadLanguage appends only the enum name, e.g. "Localization/de" where the
		/// separator is '/'.
		/// </summary>
		public static string LOCALIZATION_FILES_PATH = "Localization" + Path.DirectorySeparatorChar;

		public static string COUNTRY_LOCALIZATION_FILES_PATH 	= "CountryLocalization" + Path.DirectorySeparatorChar;

        public static string CHARSET_FILES_PATH = "CoreGame" + Path.DirectorySeparatorChar + "Assets" + Path.DirectorySeparatorChar + "Fonts" + Path.DirectorySeparatorChar + "Charsets" + Path.DirectorySeparatorChar;

		/// <summary>
		/// LocalizationService loads this language first and searches it when a key is missing in
		/// the main language; LanguageToHelpshiftCode uses its entry for unmapped values.
		/// </summary>
		public static Language DEFAULT_LANGUAGE = Language.en;

		/// <summary>
		/// Only these languages may be picked from the device setting; GetSystemLanguage rejects
		/// any other, so vi and uk are never chosen automatically, even though uk has a
		/// SystemLanguage mapping.
		/// </summary>
		public static List<Language> supportedLanguages = new List<Language>()
		{
			Language.en,
			Language.es,
			Language.da,
			Language.de,
			Language.fr,
			Language.it,
			Language.nb,
			Language.pt,
			Language.ru,
			Language.sv,
			Language.nl,
			Language.pl,
			Language.tr,
			Language.th,
			Language.ar,
			Language.ja,
			Language.ko,
			Language.zhs,
			Language.zht
		};

		/// <summary>
		/// DownloadFromCrowdin reads this table with the indexer, so Keys and Invalid, which have
		/// no entry here, throw KeyNotFoundException there.
		/// </summary>
		public static Dictionary<Language, string> crowdinCodeForLanguage =
			new Dictionary<Language, string>()
			{
				{	LocalizationConstants.Language.en	, 	"en"		},
				{	LocalizationConstants.Language.es	, 	"es-ES"		},
				{	LocalizationConstants.Language.da	, 	"da"		},
				{	LocalizationConstants.Language.de	, 	"de"		},
				{	LocalizationConstants.Language.fr	, 	"fr"		},
				{	LocalizationConstants.Language.it	, 	"it"		},
				{	LocalizationConstants.Language.ja	, 	"ja"		},
				{	LocalizationConstants.Language.ko	, 	"ko"		},
				{	LocalizationConstants.Language.nb	, 	"nb"		},
				{	LocalizationConstants.Language.pt	, 	"pt-BR"		},
				{	LocalizationConstants.Language.ru	, 	"ru"		},
				{	LocalizationConstants.Language.sv	, 	"sv-SE"		},
				{	LocalizationConstants.Language.vi	, 	"vi"		},
				{	LocalizationConstants.Language.zhs	, 	"zh-CN"		},
				{	LocalizationConstants.Language.zht	, 	"zh-TW"		},
				{	LocalizationConstants.Language.nl	, 	"nl"		},
				{	LocalizationConstants.Language.pl	, 	"pl"		},
				{	LocalizationConstants.Language.th	, 	"th"		},
				{	LocalizationConstants.Language.tr	, 	"tr"		},
				{	LocalizationConstants.Language.uk	, 	"ru"		},
				{	LocalizationConstants.Language.ar	, 	"ar"		}
			};

		// Helpshift SDK installation: https://www.helpshift.com/docs/sdk-guides/android/unity/#add_locale_codes
		public static Dictionary<Language, string> HelpshiftCodeForLanguage =
		new Dictionary<Language, string>()
		{
			{   LocalizationConstants.Language.en, "en"     },
			{   LocalizationConstants.Language.es, "es"     },
			{   LocalizationConstants.Language.da, "da"     },
			{   LocalizationConstants.Language.de, "de"     },
			{   LocalizationConstants.Language.fr, "fr"     },
			{   LocalizationConstants.Language.it, "it"     },
			{   LocalizationConstants.Language.ja, "ja"     },
			{   LocalizationConstants.Language.ko, "ko"     },
			{   LocalizationConstants.Language.nb, "no"     },
			{   LocalizationConstants.Language.pt, "pt-BR"  },
			{   LocalizationConstants.Language.ru, "ru"     },
			{   LocalizationConstants.Language.sv, "sv"     },
			{   LocalizationConstants.Language.vi, "vi"     },
			{   LocalizationConstants.Language.zhs, "zh-CN" },
			{   LocalizationConstants.Language.zht, "zh-TW" },
			{   LocalizationConstants.Language.nl, "nl"		},
			{   LocalizationConstants.Language.pl, "pl"		},
			{   LocalizationConstants.Language.th, "th"		},
			{   LocalizationConstants.Language.tr, "tr"		},
			{   LocalizationConstants.Language.uk, "ru"		},
			{	LocalizationConstants.Language.ar, "ar"		},
			{   LocalizationConstants.Language.Keys, "en" }
		};


		/// <summary>
		/// Languages missing from the table, Invalid among them, get the DEFAULT_LANGUAGE entry,
		/// which is "en" while en is the default; the default must stay in the table or this
		/// fallback throws.
		/// </summary>
		public static string LanguageToHelpshiftCode(Language language)
		{
			if (HelpshiftCodeForLanguage.ContainsKey(language))
			{
				return HelpshiftCodeForLanguage[language];
			}
			else
			{
				return HelpshiftCodeForLanguage[DEFAULT_LANGUAGE];
			}
		}

		/// <summary>
		/// LoadLanguage builds its CultureInfo from this table, so every language it loads needs an
		/// entry, and Invalid has none. ar maps to en-US, so Arabic numbers use en-US separators.
		/// </summary>
		public static Dictionary<Language, string> cultureNameForLanguage = new Dictionary<Language, string>()
		{
			{	LocalizationConstants.Language.en	, 	"en-US"		},
			{	LocalizationConstants.Language.es	, 	"es-ES"		},
			{	LocalizationConstants.Language.da	, 	"da-DK"		},
			{	LocalizationConstants.Language.de	, 	"de-DE"		},
			{	LocalizationConstants.Language.fr	, 	"fr-FR"		},
			{	LocalizationConstants.Language.it	, 	"it-IT"		},
			{	LocalizationConstants.Language.ja	, 	"ja-JP"		},
			{	LocalizationConstants.Language.ko	, 	"ko-KR"		},
			{	LocalizationConstants.Language.nb	, 	"nb-NO"		},
			{	LocalizationConstants.Language.pt	, 	"pt-BR"		},
			{	LocalizationConstants.Language.ru	, 	"ru-RU"		},
			{	LocalizationConstants.Language.sv	, 	"sv-SE"		},
			{	LocalizationConstants.Language.vi	, 	"vi-VN"		},
			{	LocalizationConstants.Language.zhs	, 	"zh-CN"		},
			{	LocalizationConstants.Language.zht	, 	"zh-TW"		},
			{	LocalizationConstants.Language.nl	, 	"nl-NL"		},
			{	LocalizationConstants.Language.pl	, 	"pl-PL"		},
			{	LocalizationConstants.Language.th	, 	"th-TH"		},
			{	LocalizationConstants.Language.tr	, 	"tr-TR"		},
			{	LocalizationConstants.Language.uk	, 	"ru-UA"		},
			{	LocalizationConstants.Language.ar	, 	"en-US"	},
			{	LocalizationConstants.Language.Keys	, 	"en-US"	}
		};

        /// <summary>
        /// Unlike the other tables, Chinese uses the script tags zh-Hans and zh-Hant here instead
        /// of the region codes zh-CN and zh-TW.
        /// </summary>
        public static Dictionary<Language, string> xcodeInfoPlistKeyForLanguage = new Dictionary<Language, string>()
		{
			{	LocalizationConstants.Language.en	, 	"en"		},
			{	LocalizationConstants.Language.es	, 	"es"		},
			{	LocalizationConstants.Language.da	, 	"da"		},
			{	LocalizationConstants.Language.de	, 	"de"		},
			{	LocalizationConstants.Language.fr	, 	"fr"		},
			{	LocalizationConstants.Language.it	, 	"it"		},
			{	LocalizationConstants.Language.ja	, 	"ja"		},
			{	LocalizationConstants.Language.ko	, 	"ko"		},
			{	LocalizationConstants.Language.nb	, 	"nb"		},
			{	LocalizationConstants.Language.pt	, 	"pt-BR"		},
			{	LocalizationConstants.Language.ru	, 	"ru"		},
			{	LocalizationConstants.Language.sv	, 	"sv"		},
			{	LocalizationConstants.Language.vi	, 	"vi"		},
			{	LocalizationConstants.Language.zhs	, 	"zh-Hans"	},
			{	LocalizationConstants.Language.zht	, 	"zh-Hant"	},
			{	LocalizationConstants.Language.nl	, 	"nl"		},
			{	LocalizationConstants.Language.pl	, 	"pl"		},
			{	LocalizationConstants.Language.th	, 	"th"		},
			{	LocalizationConstants.Language.tr	, 	"tr"		},
			{	LocalizationConstants.Language.uk	, 	"uk"		},
			{	LocalizationConstants.Language.ar	, 	"ar"		},
			{	LocalizationConstants.Language.Keys	, 	"en-US"	}
		};

        public static Dictionary<Language, string> mopubCodeForLanguage = new Dictionary<Language, string>()
		{
			{	LocalizationConstants.Language.en	, 	"en-US"	},
			{	LocalizationConstants.Language.es	, 	"es-ES"	},
			{	LocalizationConstants.Language.da	, 	"da"	},
			{	LocalizationConstants.Language.de	, 	"de"	},
			{	LocalizationConstants.Language.fr	, 	"fr"	},
			{	LocalizationConstants.Language.it	, 	"it"	},
			{	LocalizationConstants.Language.ja	, 	"ja-JP"	},
			{	LocalizationConstants.Language.ko	, 	"ko"	},
			{	LocalizationConstants.Language.nb	, 	"nb"	},
			{	LocalizationConstants.Language.pt	, 	"pt-BR"	},
			{	LocalizationConstants.Language.ru	, 	"ru"	},
			{	LocalizationConstants.Language.sv	, 	"sv-SE"	},
			{	LocalizationConstants.Language.vi	, 	"vi"	},
			{	LocalizationConstants.Language.zhs	, 	"zh-CN"	},
			{	LocalizationConstants.Language.zht	, 	"zh-TW"	},
			{	LocalizationConstants.Language.nl	, 	"nl"	},
			{	LocalizationConstants.Language.pl	, 	"pl"	},
			{	LocalizationConstants.Language.th	, 	"th"	},
			{	LocalizationConstants.Language.tr	, 	"tr"	},
			{	LocalizationConstants.Language.uk	, 	"ru"	},
			{	LocalizationConstants.Language.ar	, 	"ar"	},
			{	LocalizationConstants.Language.Keys	, 	"en-US"	}
		};

		// Takes 2 character strings as defined in the OS language settings
		public static Dictionary<string, SystemLanguage> systemLanguageForLanguage = new Dictionary<string, SystemLanguage>()
		{
			{ 	"en" , SystemLanguage.English			},
			{ 	"es" , SystemLanguage.Spanish			},
            { 	"da" , SystemLanguage.Danish			},
			{ 	"de" , SystemLanguage.German			},
            { 	"fr" , SystemLanguage.French			},
            { 	"it" , SystemLanguage.Italian			},
			{ 	"nb" , SystemLanguage.Norwegian			},
            { 	"pt" , SystemLanguage.Portuguese		},
            { 	"ru" , SystemLanguage.Russian			},
            { 	"sv" , SystemLanguage.Swedish			},
			{ 	"nl" , SystemLanguage.Dutch			    },
			{ 	"pl" , SystemLanguage.Polish  			},
            { 	"tr" , SystemLanguage.Turkish  			}
		};

		/// <summary>
		/// GetSystemLanguage reads this table. Chinese and ChineseSimplified both give zhs, and
		/// Vietnamese has no entry, so a Vietnamese device yields Invalid.
		/// </summary>
		public static Dictionary<SystemLanguage, Language> languageForSystemLanguage = new Dictionary<SystemLanguage, Language>()
		{
			{ 	SystemLanguage.English		, 	LocalizationConstants.Language.en} ,
			{ 	SystemLanguage.Spanish		, 	LocalizationConstants.Language.es} ,
            { 	SystemLanguage.Danish		, 	LocalizationConstants.Language.da} ,
			{ 	SystemLanguage.German		, 	LocalizationConstants.Language.de} ,
            { 	SystemLanguage.French		, 	LocalizationConstants.Language.fr} ,
            { 	SystemLanguage.Italian		, 	LocalizationConstants.Language.it} ,
			{ 	SystemLanguage.Norwegian	, 	LocalizationConstants.Language.nb} ,
            { 	SystemLanguage.Portuguese	, 	LocalizationConstants.Language.pt} ,
			{ 	SystemLanguage.Swedish	    , 	LocalizationConstants.Language.sv} ,
			{ 	SystemLanguage.Russian		, 	LocalizationConstants.Language.ru} ,
            { 	SystemLanguage.Japanese		, 	LocalizationConstants.Language.ja} ,
            { 	SystemLanguage.ChineseSimplified	 , 	LocalizationConstants.Language.zhs} ,
            { 	SystemLanguage.Chinese	     , 	LocalizationConstants.Language.zhs} ,
			{ 	SystemLanguage.ChineseTraditional,	LocalizationConstants.Language.zht} ,
            { 	SystemLanguage.Korean		, 	LocalizationConstants.Language.ko} ,
			{   SystemLanguage.Dutch		,   LocalizationConstants.Language.nl} ,
			{ 	SystemLanguage.Polish  		, 	LocalizationConstants.Language.pl} ,
			{ 	SystemLanguage.Thai      	, 	LocalizationConstants.Language.th} ,
            { 	SystemLanguage.Turkish  	, 	LocalizationConstants.Language.tr} ,
			{ 	SystemLanguage.Ukrainian 	, 	LocalizationConstants.Language.uk} ,
			{ 	SystemLanguage.Arabic    	, 	LocalizationConstants.Language.ar}
		};

		/// <summary>
		/// Latin and Cyrillic languages share standard; vi and Invalid have no entry, so indexing
		/// with either throws KeyNotFoundException.
		/// </summary>
		public static Dictionary<Language, CharsetType> charsetForLanguage = new Dictionary<Language, CharsetType>()
		{
			{	LocalizationConstants.Language.en		,	CharsetType.standard	},
			{	LocalizationConstants.Language.es		,	CharsetType.standard	},
			{	LocalizationConstants.Language.da		,	CharsetType.standard	},
			{	LocalizationConstants.Language.de		,	CharsetType.standard	},
			{	LocalizationConstants.Language.fr		,	CharsetType.standard	},
			{	LocalizationConstants.Language.it		,	CharsetType.standard	},
			{	LocalizationConstants.Language.nb		,	CharsetType.standard	},
			{	LocalizationConstants.Language.pt		,	CharsetType.standard	},
			{	LocalizationConstants.Language.sv		,	CharsetType.standard	},
			{	LocalizationConstants.Language.ru		,	CharsetType.standard	},
			{	LocalizationConstants.Language.ja		,	CharsetType.ja			},
			{	LocalizationConstants.Language.zhs		,	CharsetType.zhs			},
			{	LocalizationConstants.Language.zht		,	CharsetType.zht			},
			{	LocalizationConstants.Language.ko		,	CharsetType.ko			},
			{	LocalizationConstants.Language.nl		,	CharsetType.standard	},
			{	LocalizationConstants.Language.pl		,	CharsetType.standard	},
			{	LocalizationConstants.Language.th		,	CharsetType.th			},
			{	LocalizationConstants.Language.tr		,	CharsetType.standard	},
			{	LocalizationConstants.Language.uk		,	CharsetType.standard	},
			{	LocalizationConstants.Language.ar		,	CharsetType.ar			},
			{	LocalizationConstants.Language.Keys		,	CharsetType.standard	}
		};

	}

	/// <summary>
	/// Unity asset for one language's strings: the serialized entries list is the stored data, and
	/// _lookupCache is a runtime index built over it.
	/// </summary>
	public class LocalizationDictionary : ScriptableObject
	{
		[Serializable]
		public class LocalizationDictionaryEntry
		{
			public string key 		= string.Empty;
			public string value 	= string.Empty;
		}

		/// <summary>
		/// When a key repeats, the later entry wins in the cache, because PopulateCache assigns the
		/// entries in list order.
		/// </summary>
		public List<LocalizationDictionaryEntry> entries = new List<LocalizationDictionaryEntry>();
        
		/// <summary>
		/// Null until the first Localize call; entries changed after it is built stay invisible
		/// until ClearCache runs.
		/// </summary>
		Dictionary<string, string> _lookupCache;

		/// <summary>
		/// Returns null, not an empty string, for a missing key, so callers can tell a missing key
		/// from an entry whose value is empty; a null key throws ArgumentNullException from
		/// TryGetValue.
		/// </summary>
		public string Localize(string key)
		{
			PopulateCache();
			string value;
			var result = _lookupCache.TryGetValue(key, out value);
			if(result)
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// Setting the field to null makes the next Localize rebuild from the current entries;
		/// FetchRecentDict relies on this after it swaps the list.
		/// </summary>
		public void ClearCache()
		{
			if(_lookupCache != null)
			{
				_lookupCache.Clear();
				_lookupCache = null;
			}
		}

		void PopulateCache()
		{
			if(_lookupCache == null)
			{
				_lookupCache = new Dictionary<string, string>();
				foreach (var entry in this.entries)
				{
					// Indexer assignment instead of Add keeps duplicate keys from throwing; an
					// entry with a null key throws ArgumentNullException here.
					_lookupCache[entry.key] = entry.value;
				}
			}
		}
	}


	public class LocalizationHelper
	{
		/// <summary>
		/// DownloadFromCrowdin uses this as a string.Format pattern, with the language code as its
		/// only argument, {0}.
		/// </summary>
		const string CROWDIN_JSON_URL = "tfo";

		/// <summary>
		/// Loads the language's "main" asset, e.g. "Localization/de/main" where the separator is
		/// '/'; Resources.Load returns null when no such asset exists.
		/// </summary>
		public static LocalizationDictionary GetLocalizationScriptableObject(LocalizationConstants.Language language)
		{
			var path = LocalizationConstants.LOCALIZATION_FILES_PATH + language.ToString() + "/main";
			return Resources.Load<LocalizationDictionary>( path );
		}

		/// <summary>
		/// Preconditions: the main asset must load, because its entries are replaced without a null
		/// check, and the language needs a crowdinCodeForLanguage entry. Pass a null charSet to
		/// skip character collection.
		/// </summary>
		public static LocalizationDictionary FetchRecentDict(LocalizationConstants.Language language, List<string> charSet)
		{
			// load unused keys
			string unusedKeysString = string.Empty;
			// The path is relative, so it resolves against the process working directory; if the
			// file is missing, this check excludes no key from the charset.
			string unusedKeysFile = "unused_keys.txt";
			if (File.Exists(unusedKeysFile))
			{
				unusedKeysString = File.ReadAllText(unusedKeysFile);
			}

			// The body is expected as lines of the form "key" = "value"; with each line ending in
			// a newline.
			string downloadedStr = DownloadFromCrowdin(language);
			// Removing the trailing newline and then the last ';' keeps the split from leaving an
			// empty final item, so two pairs that each end in ';' and a newline split into exactly
			// two items.
			string trimmedStr = downloadedStr.TrimEnd('\n');
			string trimmedContent = trimmedStr.TrimEnd(';');
			string[] lines = trimmedContent.Split(new string[] { ";\n" }, System.StringSplitOptions.None);
			// The key is the text before the first '=' and the value is the text between the first
			// and second '='; each is trimmed of spaces, then of quotes. A value containing '=' is
			// cut there, a line without '=' throws IndexOutOfRangeException, and a repeated key
			// throws ArgumentException.
			var dict = lines.ToDictionary(item => item.Split('=')[0].Trim().Trim('"'), item => item.Split('=')[1].Trim().Trim('"'));
			var dictCount = dict.Count;
			WooDebug.Log("Fetched " + dictCount + " entries.");
			LocalizationDictionary locDict = GetLocalizationScriptableObject(language);
			// The asset's old entries are replaced entirely, not merged with the new ones.
			locDict.entries = new List<LocalizationDictionary.LocalizationDictionaryEntry>( dictCount );
			int i = 0;
            foreach (var kvp in dict)
			{
				// Makes the key identifier-like: "menu.play-now 2015" becomes
				// "menu_play_now_N2015". Different raw keys can end up equal, such as "a.b" and
				// "a-b", and then the later one wins in the lookup cache.
				var keyFixed = kvp.Key.Replace ("2015", "N2015").Replace(" ", "_").Replace("-", "_").Replace(".", "_").Replace("%", string.Empty).Replace("@", string.Empty).Replace(":", string.Empty);
				// Keys starting with "achievement" (case-sensitive) are left out of both the asset
				// and the charset.
				if( keyFixed.StartsWith("achievement") )
				{
					continue;
				}
				// Turns each two-character sequence of backslash and n into a real newline.
				var valueFixed = FixNewLines( kvp.Value );
				// Composes base letters and combining marks into single code points, e.g. e plus a
				// combining acute becomes é, so lookups and the charset see one character.
				valueFixed = valueFixed.Normalize(System.Text.NormalizationForm.FormC);
				var regexString = @"%(?<Number>\d+)?\$?(?<Type>d|u|i|f|s|@)";

				// The counter restarts for each entry and counts only the placeholders that have
				// no position, so "%1$s and %d" becomes "{0} and {0}".
				int counter = 0;
				// printf-style placeholders become .NET format items in order of appearance, and
				// a position number picks its own item. Example: "%2$s of %1$s" becomes "{1} of {0}".
				valueFixed = Regex.Replace(valueFixed, 
					regexString, 
					m => {
						var number = m.Groups["Number"].Value;
						var type = m.Groups["Type"].Value;
						// A number without '$' is a width, not a position, so "%5d" takes the next
						// counter slot and the 5 is dropped.
						if (!string.IsNullOrEmpty(number) && m.Value.Contains("$"))
						{
							// printf positions start at 1 and .NET format items at 0, hence the
							// minus one.
							return "{" + (int.Parse(number) - 1) + "}";
						}
						return "{" + counter++ + "}";
					});
				
				// Runs after the placeholder conversion; "100%%" passes the regex untouched and
				// becomes "100%" here.
				valueFixed = LocalizationHelper.ReplaceCharacters(valueFixed);
				locDict.entries.Add(new LocalizationDictionary.LocalizationDictionaryEntry {key = keyFixed, value = valueFixed });
				i++;

				// CHARSET CREATION
				// create a list of all unique characters for character set creation
				if ( null != charSet )
				{
					//we want to skip the chars filter for the keys which will reference chars we
					//can't predict when testing or running the game
					var shouldSkipCharFilter = keyFixed.Contains("otification") ||
											keyFixed.Contains("alert") ||
											keyFixed.Contains("lpn") ||
											keyFixed.Contains("_Start") ||
											keyFixed.Contains("_Warning") ||
											keyFixed.Contains("GTTournament");
					
					// This is a substring test on the whole file text, so a key also counts as
					// listed when it appears inside a longer key in the file.
					var shouldSkipUnusedKeysCheck = unusedKeysString.Contains( keyFixed );
					if( !shouldSkipCharFilter && !shouldSkipUnusedKeysCheck)
					{
						// Characters are collected after replacement, so an ellipsis adds only '.'
						// and never '…'.
						AddCharactersToCharSet( valueFixed, ref charSet );
					}
				}
			}
			// If the cache was built earlier it still indexes the old entries, so it has to be
			// cleared here.
			locDict.ClearCache();
			return locDict;
		}

		/// <summary>
		/// Maps characters to simpler ones or removes them: an en dash becomes '-', Cyrillic ё
		/// becomes Latin ë, U+00A0 no-break space becomes a plain space and U+200B zero-width space
		/// becomes nothing.
		/// </summary>
		static Dictionary<string, string> _characterReplacmentMap = new Dictionary<string, string>()
		{
			{ "%%", "%"},
			{ "…", "..." },
			{ "–", "-" },
			{ "ё", "ë" },
			{ " ", " " },			
			{ "\t", " " },
			{ "×", "x" },
			{ "\xA0", " "},
			{ "\x200B", string.Empty},
			{ "￼", string.Empty}, // U+FFFC OBJECT REPLACEMENT CHARACTER
			{ "’", "\'"}
		};
		
		/// <summary>
		/// Applies each pair to the whole string in turn with non-overlapping replacement, so
		/// "%%%%" becomes "%%", not "%".
		/// </summary>
		public static string ReplaceCharacters( string content )
		{
			foreach (var kvp in _characterReplacmentMap)
			{
				content = content.Replace(kvp.Key, kvp.Value);
			}
			
			return content;
		}

		static string FixNewLines(string text)
		{
			return text.Replace ( @"\n", "\n" );
		}

		/// <summary>
		/// Adds each distinct UTF-16 char once, in first-seen order. Contains scans the whole list,
		/// so the cost grows with set size times text length. A character outside the Basic
		/// Multilingual Plane is added as its two surrogate halves.
		/// </summary>
		static void AddCharactersToCharSet( string str, ref List<string> charSet)
		{
			foreach (char character in str)
			{
				var charString = character.ToString();
				if( !charSet.Contains( charString ))
				{
					charSet.Add( charString );
				}
			}
		}

		/// <summary>
		/// Synchronous: the calling thread blocks until the whole body is read. GetResponse throws
		/// WebException on a network failure or an error status.
		/// </summary>
		static string DownloadFromCrowdin(LocalizationConstants.Language language)
		{
			HttpWebRequest request = WebRequest.Create(string.Format(CROWDIN_JSON_URL, LocalizationConstants.crowdinCodeForLanguage[language])) as HttpWebRequest;
			HttpWebResponse response = request.GetResponse() as HttpWebResponse;
			// StreamReader decodes as UTF-8 by default and honours a byte order mark if one is
			// present.
			return new StreamReader(response.GetResponseStream()).ReadToEnd();
		}
	}
}
