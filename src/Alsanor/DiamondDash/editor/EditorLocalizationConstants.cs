/*
 * Holds string constants for editor localization menus and a preference key.
 */
namespace Alsanor.DiamondDash.editor
{
    public static class EditorLocalizationConstants
    {
        /// <summary>
        /// Ends with a slash, so menu item names are appended directly.
        /// </summary>
        public const string MENU_ROOT = "Alsanor/Localization/";
        public const string PREFERRED_EDITOR_LANGUAGE_KEY = "PREFERRED_EDITOR_LANGUAGE_KEY";
    }
}
