/*
 * String helpers for format strings and price labels. The price methods split a store price such
 * as "$4.99" into the text before and after its number and splice in a new number, optionally
 * after passing it through L.FormatNumber.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.Services.Payment;

namespace UnityStandardAssets.Utility
{
	public static class StringUtils 
	{
        /// <summary>
        /// Returns the highest placeholder index plus one, not the match count: "{0} and {2}" gives
        /// 3, while escaped "{{0}}" or text without placeholders gives 0.
        /// </summary>
        public static int CountFormatPlaceholders (this string control)
		{
			var matches = Regex.Matches (control, @"(?<!\{)\{([0-9]+).*?\}(?!})").Cast<Match>();
			if (!matches.Any())
			{
				return 0;
			}
			return matches.Max(m => int.Parse(m.Groups[1].Value)) + 1;
		}
        
        public static string ComposePriceStringFromCurrencyString(string priceWithCurrency, double newPrice)
        {
            return ComposePriceStringFromCurrencyString(priceWithCurrency, L.FormatNumber(newPrice));
        }

        public static string ComposePriceStringFromCurrencyString(string priceWithCurrency, string endPriceString, bool formatEndPriceString)
        {
            if (formatEndPriceString)
            {
                // A trailing ",-" is stripped and a comma is read as the decimal point, so "9,99
                // €" is parsed as 9.99 before L.FormatNumber; without a match endPriceString is
                // used unchanged.
                string priceStringPattern = @"^(?:[^\d,.-]*)(\d+(?:[,.]\d*|\d*|\d*\,\-))(?:[^\d,.-]*)$";
                var regex = new Regex(priceStringPattern, RegexOptions.IgnoreCase);
                var match = regex.Match(endPriceString);

                if (match.Success)
                {
                    string numberString = match.Groups[1].ToString();

                    if (numberString.EndsWith(",-"))
                    {
                        numberString = numberString.Remove(numberString.Length - 2);
                    }

                    endPriceString = L.FormatNumber(Convert.ToDouble(numberString.Replace(',', '.'), CultureInfo.InvariantCulture));
                }
            }

            return ComposePriceStringFromCurrencyString(priceWithCurrency, endPriceString);
        }

        public static string ComposePriceStringFromCurrencyString(string priceWithCurrency, string endPriceString)
        {
            // Prefix and suffix may hold no digits, commas, dots or minus signs, so "4,99 €" with
            // "3.49" gives "3.49 €", while "1,234.56" does not match and is returned as is.
            string priceStringPattern = @"^([^\d,.-]*)(?:\d+(?:[,.]\d*|\d*|\d*\,\-))([^\d,.-]*)$";
            var regex = new Regex(priceStringPattern, RegexOptions.IgnoreCase);
            var match = regex.Match(priceWithCurrency);
            if (match.Success)
            {
                string before = match.Groups[1].ToString();
                string after = match.Groups[2].ToString();
                return before + endPriceString + after;
            }
            return priceWithCurrency;
        }

        public static string GetWebGLPriceTextForOfferPrice(double offerPrice, FBPreferredCurrency currency)
        {
            double preferredExchangeValue = offerPrice * currency.UsdExchangeInverse;
            // "0.00" uses the current culture's decimal separator; a price of 2 at an inverse rate
            // of 1.5 gives "3.00", a space and UserCurrency.
            return preferredExchangeValue.ToString("0.00") + " " + currency.UserCurrency;
        }
	}
}
