/*
 * The logged-in customer as the server describes it, and the format checks for the numbers that
 * identify people: an IMD number is "AAA-AA-AAAA" as the app formats it,
 * and an SSN has nine digits.
 */
using System.Text.RegularExpressions;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }

        public string FullName => (FirstName + " " + LastName).Trim();

        // Checked before login, when the server's patterns are not loaded yet.
        public static bool IMDIsValid(string imdNumber)
        {
            return imdNumber != null && Regex.IsMatch(imdNumber, "^[A-Za-z0-9]{3}-[A-Za-z0-9]{2}-[A-Za-z0-9]{4}$");
        }

        public static bool SNNIsValid(string ssn)
        {
            return ssn != null && Regex.IsMatch(ssn.Replace("-", ""), "^[0-9]{9}$");
        }
    }
}
