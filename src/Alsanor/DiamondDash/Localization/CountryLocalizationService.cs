/*
 * Serves localized country names read from JSON resources and keeps two dictionaries: one for the
 * default language as a fallback and one for the current language. Initialize requires
 * LocalizationService to be initialized first, then loads the fallback file and the current
 * language's file. GetCountryName tries the current dictionary, then the fallback, then a few
 * built-in names, and finally returns the key itself. CL forwards to the singleton as a short
 * static entry point.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.DiamondDash.Localization
{
    /// <summary>
    /// The Country Localization Service loads the country localizations from json resource files. There are 2 languages to load - the default language (used as fallback) and the current one.
    /// 
    /// <example>For example: 
    /// <code>
    /// string countryName = CL.GetCountryName(countryCode); // The CL class is just a shortcut by design!
    /// </code></example>
    /// </summary>
    public class CountryLocalizationService
    {
        /// <summary>
        /// Created lazily by Instance and shared by all callers, including CL.
        /// </summary>
        private static CountryLocalizationService _instance;
        private Dictionary<string, string> _countryLocalizations = new Dictionary<string, string>();
        private Dictionary<string, string> _fallbackCountryLocalizations = new Dictionary<string, string>();
        private LocalizationConstants.Language _loadedLanguage;

        public static CountryLocalizationService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CountryLocalizationService();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Initialization is judged only by the fallback dictionary, so a missing or empty fallback
        /// file leaves this false and lets Initialize run again.
        /// </summary>
        public bool IsInitialized()
        {
            return _fallbackCountryLocalizations.Count > 0;
        }

        public void Initialize()
        {
            if (IsInitialized())
            {
                Debug.LogWarning("Trying to initialize CountryLocalizationService twice.");
                return;
            }
            var ls = LocalizationService.Instance;
            if (!ls.IsInitialized())
            {
                throw new Exception("Initialize LocalizationService before you initialize CountryLocalizationService");
            }
            // The fallback is loaded first; the main load then sets the loaded language that
            // GetCountryName checks.
            LoadFallbackLanguage();
            LoadMainLanguage();
        }

        /// <summary>
        /// Localizes a country code - key should be the Alpha 3 country code (all caps).
        /// </summary>
        /// <param name="key">key.</param>
        public string GetCountryName(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                Debug.LogWarning("GetCountryName called with null or empty key" + (key == null ? "null" : "empty"));
                return string.Empty;
            }

            string resultLocalization;
            // With the Keys language every lookup returns the key unchanged, and no dictionary is
            // consulted.
            if (_loadedLanguage == LocalizationConstants.Language.Keys)
            {
                resultLocalization = key;
            }
            else if (_countryLocalizations.ContainsKey(key))
            {
                resultLocalization = _countryLocalizations[key];
            }
            else if (_fallbackCountryLocalizations.ContainsKey(key))
            {
                // A key found only in the fallback dictionary logs a warning naming the default
                // language and returns the fallback name.
                var fallbackLanguage = LocalizationConstants.DEFAULT_LANGUAGE.ToString();
                Debug.LogWarning("Country loca key fallback to " + fallbackLanguage + " [" + key + "]. Language: " + _loadedLanguage);
                resultLocalization = _fallbackCountryLocalizations[key];
            }
            else if (key == "WO")
            {
                // Four codes have built-in English names that are used only when neither
                // dictionary has them; for example, "XOZ" missing from both gives "Exoland".
                resultLocalization = "Woogaland";
            }
            else if (key == "XOZ")
            {
                resultLocalization = "Exoland";
            }
            else if (key == "SCL")
            {
                resultLocalization = "Scotland";
            }
            else if (key == "SRB")
            {
                resultLocalization = "Serbia";
            }
            else
            {
                Debug.LogWarning("Country loca key not found [" + key + "].");
                // An unknown key comes back unchanged rather than empty.
                resultLocalization = key;
            }
            return resultLocalization;
        }

        /// <summary>
        /// Replaces only the current-language dictionary and records the language; the fallback
        /// dictionary stays as Initialize loaded it.
        /// </summary>
        public void LoadLanguage(LocalizationConstants.Language language)
        {
            string countryLocalizationFilePath = GetCountryLocalizationFilePath(language);
            _countryLocalizations = LoadLocalizationsFromJsonFile(countryLocalizationFilePath);
            _loadedLanguage = language;
        }

        private string GetCountryLocalizationFilePath(LocalizationConstants.Language language)
        {
            // The path is the constant prefix plus the lowercased enum name, so Language.ar reads
            // the resource at that prefix followed by "ar".
            string countryLocalizationFilePath = LocalizationConstants.COUNTRY_LOCALIZATION_FILES_PATH + language.ToString().ToLower();
            return countryLocalizationFilePath;
        }

        private Dictionary<string, string> LoadLocalizationsFromJsonFile(string filePath)
        {
            Dictionary<string, string> localizations = new Dictionary<string, string>();
            TextAsset jsonFile = Resources.Load<TextAsset>(filePath);
            // A missing resource logs a warning and yields an empty dictionary, so lookups then
            // fall through to the fallback.
            if (jsonFile != null)
            {
                string jsonString = jsonFile.text;
                TryLoadingLocalizationsFromJsonString(jsonString, out localizations);
            }
            else
            {
                Debug.LogWarning("Could not load localizations from json (" + filePath + ").");
            }
            return localizations;
        }

        private bool TryLoadingLocalizationsFromJsonString(string jsonString, out Dictionary<string, string> localizations)
        {
            bool success = false;
            localizations = new Dictionary<string, string>();

            try
            {
                // The JSON must be one flat object of string keys to string values. Any parse
                // failure is caught and logged, and the empty dictionary is left in place. Callers
                // ignore the returned flag.
                var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                localizations = jsonObject;
                success = true;
            }
            catch (Exception)
            {
                Debug.LogWarning("Country localization: Wrong json format found.");
            }
            return success;
        }

        private void LoadFallbackLanguage()
        {
            var fallbackLanguage = LocalizationConstants.DEFAULT_LANGUAGE;
            var countryLocalizationFilePath = GetCountryLocalizationFilePath(fallbackLanguage);
            _fallbackCountryLocalizations = LoadLocalizationsFromJsonFile(countryLocalizationFilePath);
        }

        private void LoadMainLanguage()
        {
            LoadLanguage(LocalizationService.GetCurrentLanguage());
        }
    }

    public static class CL
    {
        public static string GetCountryName(string key)
        {
            return CountryLocalizationService.Instance.GetCountryName(key);
        }
    }
}
