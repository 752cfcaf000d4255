using System;
using System.Globalization;

namespace Alsanor.DiamondDash.Utils
{
    public static class AlsanorSystemLanguageExtensions
    {
        /// <summary>
        /// The first specific culture whose region uses the given ISO currency code; the invariant
        /// culture when none does.
        /// </summary>
        public static CultureInfo GetCultureInfoFromCurrencyCode(string currencyCode)
        {
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    if (string.Equals(new RegionInfo(culture.Name).ISOCurrencySymbol, currencyCode, StringComparison.OrdinalIgnoreCase))
                    {
                        return culture;
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            return CultureInfo.InvariantCulture;
        }
    }
}
