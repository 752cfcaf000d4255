/*
 * Swaps TextMeshPro fonts and materials on labels according to the charset of the current
 * language. Initialize reads the language, maps it to a charset and loads the matching
 * FontsLocalizationConfig from Resources. Until then every public localize call does nothing. On a
 * language change, the previous config and charset are kept so that each LabelFontsLocalizer in
 * the scene can map its labels back to their original assets before the new replacements are
 * applied.
 */
using UnityEngine;
using TMPro;

namespace Alsanor.DiamondDash
{
	public class FontsLocalizationService
	{
		private const string CONFIGS_ROOT_PATH = "FontsLocalization/";
		
		private LocalizationConstants.CharsetType _activeCharset = LocalizationConstants.CharsetType.standard;
		private FontsLocalizationConfig _activeConfig = null;

		private bool _isInitialized = false;

		private static FontsLocalizationService _instance = null;
		public static FontsLocalizationService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FontsLocalizationService();
				}
				return _instance;
			}
		}

	    public void Initialize()
	    {
	        if (_isInitialized)
	        {
	            Debug.LogWarning("Trying to initialize LocalizationService twice");
	            return;
	        }
	        LoadConfigForCurrentLanguage();
            _isInitialized = true;
	    }

		private void LoadConfigForCurrentLanguage()
		{
			var currentLanguage = LocalizationService.GetCurrentLanguage();
			_activeCharset = LocalizationConstants.charsetForLanguage[currentLanguage];
            LoadConfig();
		}

		private void LoadConfig()
		{
		    // A standard charset clears the config so labels keep their original assets; a path
		    // with no asset in Resources also leaves it null.
		    if (_activeCharset != LocalizationConstants.CharsetType.standard)
			{
				string path = CONFIGS_ROOT_PATH + _activeCharset.ToString();
				_activeConfig = Resources.Load<FontsLocalizationConfig>(path);
			}
		    else
		    {
                _activeConfig = null;
		    }
		}

		public void HandleLanguageChanged()
		{
			if(!_isInitialized)
			{
				return;
			}
			// The old config and charset must be captured before reloading, because relocalizing a
			// label starts from the assets the old config put there.
			FontsLocalizationConfig oldConfig = _activeConfig;
			LocalizationConstants.CharsetType oldCharset = _activeCharset;
			LoadConfigForCurrentLanguage();
			LocalizePresentLabels(oldConfig, oldCharset);
		}

		private void LocalizePresentLabels(FontsLocalizationConfig oldConfig, LocalizationConstants.CharsetType oldCharset)
		{
			LabelFontsLocalizer[] labelsLocalizers = Object.FindObjectsOfType<LabelFontsLocalizer>();
			foreach(LabelFontsLocalizer labelLocalizer in labelsLocalizers)
			{
				labelLocalizer.Localize(oldConfig, oldCharset);
			}
		}

		// this method tries to localize the font going by the labels font and font material directly
		public void LocalizeLabel(TMP_Text label)
		{
			if(!_isInitialized)
			{
				return;
			}
			// The label's current assets are treated as originals, which holds only while it has
			// not yet been given a replacement.
			LocalizeLabelWithOriginals(label, label.font, label.fontSharedMaterial);
		}

		// the method tries to localize font going by original font and material from the oldConfig
		public void LocalizeLabel(TMP_Text label, FontsLocalizationConfig oldConfig, LocalizationConstants.CharsetType oldCharset)
		{
			if(!_isInitialized)
			{
				return;
			}
			// A standard charset means the label still has its original assets; otherwise the
			// reverse lookups give null on a miss, which fails the check below.
			if(oldCharset == LocalizationConstants.CharsetType.standard)
			{
				LocalizeLabel(label);
			}
			else
			{
				TMP_FontAsset originalFont = oldConfig.FindOriginalForFont(label.font);
				Material originalMaterial = oldConfig.FindOriginalForMaterial(label.fontSharedMaterial);
				LocalizeLabelWithOriginals(label, originalFont, originalMaterial);
			}
		}

		// sets label to active font and material
		private void LocalizeLabelWithOriginals(TMP_Text label, TMP_FontAsset originalFont, Material originalMaterial)
		{
		    var localizedFont = _activeConfig != null ? _activeConfig.FindReplacementForFont(originalFont) : originalFont;
			var localizedMaterial = _activeConfig != null ? _activeConfig.FindReplacementForMaterial(originalMaterial) : originalMaterial;
			// Unity's object truth test rejects null or destroyed assets; if either is missing,
			// the label keeps its current font and material and only an error is logged.
			if(localizedFont && localizedMaterial)
			{
				label.font = localizedFont;
				label.fontSharedMaterial = localizedMaterial;

				// Regenerates the text mesh now so the new font shows without waiting for the next
				// update.
				label.ForceMeshUpdate();
			}
			else
			{
				Debug.LogError("Failed to localize font for label" + label.gameObject.name);
			}
		}

	}
}
