/*
 * Fills a Unity dropdown with the supported languages and reports the user's pick as a language
 * value through a callback. Awake caches the Dropdown, which RequireComponent guarantees is
 * present, so Configure must run after Awake.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Settings
{
	using System.Collections.Generic;
	using ArabicSupport;
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(Dropdown))]
	public class LanguagesDropdown : MonoBehaviour
	{
		private Dropdown _dropdown;

		/// <summary>
		/// Callback passed to Configure; it is invoked with the chosen language on every selection
		/// change.
		/// </summary>
		private System.Action<LocalizationConstants.Language> _onLanguageChanged;

		/// <summary>
		/// Dropdown index i maps to entry i of this list, which is filled in the same order as the
		/// options.
		/// </summary>
		private readonly List<LocalizationConstants.Language> _valueLanguageMapping =
			new List<LocalizationConstants.Language>();

		public void Configure(LocalizationConstants.Language initialLanguage,
		                      System.Action<LocalizationConstants.Language> onLanguageChanged)
		{
			_onLanguageChanged = onLanguageChanged;

			List<LocalizationConstants.Language> supportedLanguages = LocalizationConstants.supportedLanguages;

			List<Dropdown.OptionData> options = new List<Dropdown.OptionData>(supportedLanguages.Count);
			for (int i = 0; i < supportedLanguages.Count; i++)
			{
				LocalizationConstants.Language language = supportedLanguages[i];
				_valueLanguageMapping.Add(language);

				string languageFullName = LocalizationConstants.LanguageKeyToFullName(language);
				//Arabic must be fixed, because unity UI doesn't support RTL text
				if (language == LocalizationConstants.Language.ar)
				{
					languageFullName = ArabicFixer.Fix(languageFullName, true);
				}

				Dropdown.OptionData option = new Dropdown.OptionData(languageFullName);
				options.Add(option);
			}

			// Replaces any options the prefab already had with the generated list.
			_dropdown.ClearOptions();
			_dropdown.AddOptions(options);

			int initialLanguageDropdownIndex =
				supportedLanguages.FindIndex(l => l == initialLanguage);
			// If the initial language is not among the supported ones, the dropdown keeps its
			// current selection.
			if (initialLanguageDropdownIndex >= 0)
			{
				_dropdown.value = initialLanguageDropdownIndex;
			}

			// The listener is attached only after the initial value is set, so preselecting the
			// user's language does not trigger the callback.
			_dropdown.onValueChanged.AddListener(OnValueChanged);
		}

		private void OnValueChanged(int value)
		{
			_onLanguageChanged(_valueLanguageMapping[value]);
		}

		private void Awake()
		{
			_dropdown = GetComponent<Dropdown>();
		}
	}
}
