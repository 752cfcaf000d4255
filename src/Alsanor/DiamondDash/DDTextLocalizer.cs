/*
 * Supplies localized strings to a TextMeshPro localizer base by looking keys up in the
 * LocalizationService singleton, and hooks the base's Refresh to that service's LanguageChanged
 * event.
 */
using System.Globalization;

namespace Alsanor.DiamondDash
{
    public class DDTextLocalizer : ATextMeshProLocalizer
    {
        public DDTextLocalizer() { }

        private LocalizationService LocalizationService
        {
            get
            {
                var localizationService = Alsanor.DiamondDash.LocalizationService.Instance;
                return localizationService;
            }
        }

        public override CultureInfo CultureInfo
        {
            get { return LocalizationService.GetCurrentCulture(); }
        }

        protected override string GetText(string key)
        {
            // With no service instance, every key yields an empty string.
            if (LocalizationService == null)
                return string.Empty;

            var value = LocalizationService.Localize(key);

            // Arabic text is passed through ArabicFixer.Fix before it is returned; other languages
            // return the localized value unchanged.
            if (LocalizationService.GetCurrentLanguage() == LocalizationConstants.Language.ar)
            {
                value = ArabicSupport.ArabicFixer.Fix(value, true);
            }

            return value;
        }

        /// <summary>
        /// Each call adds one more subscription, so adds and removes must be paired or Refresh runs
        /// more than once per change.
        /// </summary>
        protected override void AddLanguageChangedListener()
        {
            LocalizationService.LanguageChanged += Refresh;
        }

        protected override void RemoveLanguageChangedListener()
        {
            LocalizationService.LanguageChanged -= Refresh;
        }

    }
}
