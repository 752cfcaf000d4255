using System;
using System.Globalization;
<<<<<<< HEAD
=======
using System.Linq;
>>>>>>> restfix

namespace Alsanor.DiamondDash.Utils
{
    public static class AlsanorSystemLanguageExtensions
    {
        /// <summary>
<<<<<<< HEAD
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
=======
        /// The first specific culture whose region pays in the given ISO 4217 code (case ignored),
        /// so "EUR" formats with a euro sign; the invariant culture when no region uses the code.
        /// </summary>
        public static CultureInfo GetCultureInfoFromCurrencyCode(string currencyCode)
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .FirstOrDefault(culture => HasCurrency(culture, currencyCode)) ?? CultureInfo.InvariantCulture;
        }

        private static bool HasCurrency(CultureInfo culture, string currencyCode)
        {
            try
            {
                return string.Equals(new RegionInfo(culture.Name).ISOCurrencySymbol, currencyCode, StringComparison.OrdinalIgnoreCase);
            }
            catch (ArgumentException)
            {
                return false;
            }
>>>>>>> restfix
        }
    }
}
