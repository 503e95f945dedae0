/*
 * Reads the digits of a phone number as the device's address book holds it, formatted
 * "XXX-XXX-XXXX" when there are ten of them.
 */
using System.Linq;

namespace ZalveTo.Recruitment.Core.Contacts
{
    public static class PhoneExtensions
    {
        public static string GetPhoneDigits(this string number)
        {
            var digits = new string(number.Where(char.IsDigit).ToArray());
            if (digits.Length == 11 && digits[0] == '1')
                digits = digits.Substring(1);
            return digits.Length == 10 ? digits.Substring(0, 3) + "-" + digits.Substring(3, 3) + "-" + digits.Substring(6) : digits;
        }
    }
}
