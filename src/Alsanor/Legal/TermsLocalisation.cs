using Alsanor.DiamondDash;

namespace Alsanor.Legal
{
    /// <summary>
    /// Texts of the terms popup, and the version of the terms they show. The language and the two
    /// help link ids are set before the popup opens.
    /// </summary>
    public static class TermsLocalisation
    {
        public static string language;
        public static string termsLink;
        public static string policyLink;

        public static long CurrentVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// The text is the localization of "terms_" + key, with the terms link id as {0} and the
        /// policy link id as {1}.
        /// </summary>
        public static string GetLocalization(string key)
        {
            return L.Format("terms_" + key, termsLink, policyLink);
        }
    }
}
