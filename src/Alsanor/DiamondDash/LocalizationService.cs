/*
 * Resolves localization keys to text for the language in use, through one lazily created instance
 * reached via Instance. Initialize must run once first: it loads the DEFAULT_LANGUAGE dictionaries
 * as the fallback, then the stored preference or, when there is none, the supported device
 * language, and finally initializes FontsLocalizationService. Each LoadLanguage call swaps the
 * current dictionaries, the language and the static culture used for numbers, then notifies
 * FontsLocalizationService and the LanguageChanged subscribers. Localize searches the current
 * dictionaries, then the fallback, and otherwise returns the key; Format and FormatNumber build
 * display text on top of this, and L forwards to them.
 */
using System;
using ArabicSupport;
using System.Globalization;
using UnityEngine;

namespace Alsanor.DiamondDash
{
	public class LocalizationService
    {
        const string PREFERRED_LANGUAGE_KEY = "PREFERRED_LANGUAGE_KEY";

        /// <summary>
        /// Both arrays start empty, so Localize before Initialize finds nothing and returns the
        /// key.
        /// </summary>
        LocalizationDictionary[] 					_loadedDictionaries = new LocalizationDictionary[0];
        LocalizationDictionary[]					_loadedFallbackDictionaries = new LocalizationDictionary[0];

        bool                                        _isInitialized  = false;
        LocalizationConstants.Language              _loadedLanguage = LocalizationConstants.Language.Invalid;
        
        static LocalizationService                  _instance;

        // static cached culture used for currency number formatting
        private static CultureInfo                  _currentCulture;


        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action LanguageChanged = ()=>{};


        public static LocalizationService Instance			{ get { if(_instance == null) { _instance = new LocalizationService(); } return _instance; } }
		
		
        /// <summary>
        /// The stored int is cast back without validation, and 0 (no stored choice) reads as
        /// Invalid. The setter saves first and then loads at once, so the value needs a
        /// cultureNameForLanguage entry.
        /// </summary>
        public LocalizationConstants.Language PreferredLanguage 
		{	
			get 
			{ 
				return (LocalizationConstants.Language)PlayerPrefs.GetInt(PREFERRED_LANGUAGE_KEY, 0);				
			} 
			set 
			{ 
				PlayerPrefs.SetInt(PREFERRED_LANGUAGE_KEY, (int)value); 
				LoadLanguage(value); 
			} 
		}
		
		
		public bool IsInitialized()
        {
			return _isInitialized;
		}


		public void Initialize()
        {
			if( _isInitialized )
            {
				Debug.LogWarning("Trying to initialize LocalizationService twice");
				return;
			}

			LoadFallbackLanguage();
			LoadMainLanguage();

			_isInitialized = true;

			FontsLocalizationService.Instance.Initialize();
		}


		void LoadFallbackLanguage()
		{
			var fallbackLanguage = LocalizationConstants.DEFAULT_LANGUAGE;
			LoadLanguage( fallbackLanguage );
			// LoadLanguage assigns a new array, so this reference stays the fallback after the
			// main language loads; when no other language loads, both fields hold the same array.
			_loadedFallbackDictionaries = _loadedDictionaries;

		}


		void LoadMainLanguage()
        {

			LocalizationConstants.Language language = PreferredLanguage;

			// Any stored choice, Keys included, is used as it is; only Invalid falls through to
			// the device language.
			if ( LocalizationConstants.Language.Invalid == language )
            {

				language = GetSystemLanguage();

				// If the system language is invalid or equals the fallback, keep the already loaded fallback
				if ((LocalizationConstants.Language.Invalid == language) || (language == LocalizationConstants.DEFAULT_LANGUAGE))
				{
					return;
				}
			}

			LoadLanguage( language );
		}

		public void LoadLanguage(LocalizationConstants.Language language)
		{
			string dictionariesPath = LocalizationConstants.LOCALIZATION_FILES_PATH + language.ToString();

			// LoadAll returns every LocalizationDictionary in that folder, or an empty array when
			// there are none.
			_loadedDictionaries 		= Resources.LoadAll<LocalizationDictionary> ( dictionariesPath );
			_loadedLanguage 			= language;
			_currentCulture				= new CultureInfo (LocalizationConstants.cultureNameForLanguage[language]);

			FontsLocalizationService.Instance.HandleLanguageChanged();
			LanguageChanged();
		}
		
		
        public void CI_FetchRecent()
        {
			// Replaces only the first loaded dictionary and passes no charset; with no
			// dictionaries loaded, index 0 throws IndexOutOfRangeException.
			_loadedDictionaries[0] = LocalizationHelper.FetchRecentDict(_loadedLanguage, null);
			LanguageChanged();
		}

		
        public LocalizationConstants.Language GetSystemLanguage()
        {
			SystemLanguage systemLanguage = UnityEngine.Application.systemLanguage;
			// Example: a Ukrainian device maps to uk, which is not in supportedLanguages, so
			// Invalid is returned.
			if( LocalizationConstants.languageForSystemLanguage.ContainsKey(systemLanguage))
            {
				LocalizationConstants.Language language = LocalizationConstants.languageForSystemLanguage[systemLanguage];
				// Use the system language only if it's supported!
				if(LocalizationConstants.supportedLanguages.Contains(language))
				{
					return language;
				}
			}

			return LocalizationConstants.Language.Invalid;
        }


		public string Localize( string key )
		{
			if( string.IsNullOrEmpty(key) )
			{
				Debug.LogWarning("Localize called with null or empty key" + (key == null ? "null" : "empty") );
				return string.Empty;
			}

			if( _loadedLanguage == LocalizationConstants.Language.Keys )
			{
				return key;
			}
			
			// Find first in current loc
			foreach( LocalizationDictionary dictionary in _loadedDictionaries )
            {
				var value = dictionary.Localize( key );
				if(value != null)
				{
					return value;
				}						
			}

			//find in fallback loc
			foreach( LocalizationDictionary dictionary in _loadedFallbackDictionaries )
			{
				var value = dictionary.Localize( key );
				if(value != null)
				{
					Debug.LogWarning("Loca key fallback to en ["+key+"]. Language: " + _loadedLanguage.ToString() );
					return value;
				}						
			}

            // Missing key
            Debug.LogWarning("Loca key not found["+key+"].");
			// Returning the key keeps missing text visible on screen.
			return key;
		}
		
		
        public static string Format( string key, params object[] parameters)
        {
			var localized = Instance.Localize(key);
			// For a missing key, the key itself becomes the format string.
			var formatted =  string.Format(localized, parameters);
			// The fix runs after formatting, so the inserted arguments are also passed through
			// ArabicFixer.Fix.
			return GetCurrentLanguage() == LocalizationConstants.Language.ar ? ArabicFixer.Fix(formatted, true) : formatted;
        }

		public static string FormatNumber(int number)
		{
			// 1234567 gives "1,234,567" in en-US and "1.234.567" in de-DE; before any LoadLanguage
			// the culture is null, so the thread's current culture applies.
			return number.ToString("N0", _currentCulture);// format number with culture thousands separators
		}
		
		
		public static string FormatNumber(decimal number)
		{
			// F2 gives two decimals and no group separators, e.g. 1234.5 gives "1234,50" in de-DE.
			return number.ToString("F2", _currentCulture);
		}


		public static string FormatNumber(double number)
		{
			return number.ToString("F2", _currentCulture);
		}

		CultureInfo GetCurrentCultureInternal ()
		{
			return _currentCulture;
		}
        
		public static CultureInfo GetCurrentCulture ()
		{
			return Instance.GetCurrentCultureInternal();
		}

		public static LocalizationConstants.Language GetCurrentLanguage ()
		{
			return Instance._loadedLanguage;
		}
	}

    // shorthand class
	public static class L
	{
		public static string Format(string key,  params object[] parameters)
		{
			return LocalizationService.Format(key, parameters);
		}
        
		/// <summary>
		/// This overload is an extension method, so 5000.FormatNumber() works; the decimal and
		/// double overloads are plain static methods.
		/// </summary>
		public static string FormatNumber(this int number)
		{
			return LocalizationService.FormatNumber(number);
		}

        
		public static string FormatNumber(decimal number)
		{
			return LocalizationService.FormatNumber(number);
		}
        
		public static string FormatNumber(double number)
		{
			return LocalizationService.FormatNumber(number);
		}
	}
}
