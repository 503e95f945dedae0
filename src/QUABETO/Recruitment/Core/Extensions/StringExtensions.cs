/*
 * Reads numbers typed into form fields; an empty or malformed value reads as 0.
 */
using System.Globalization;

namespace QUABETO.Recruitment.Core.Extensions
{
    public static class StringExtensions
    {
        public static int ToInt(this string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }

        public static decimal ToDecimal(this string value)
        {
            return decimal.TryParse(value, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }
    }
}
