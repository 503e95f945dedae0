/*
 * The user's persistent preferences, kept in the application's saved properties so that they
 * survive a restart of the app.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Core
{
    public static class Settings
    {
        public static string LastUsername
        {
            get => Get(nameof(LastUsername));
            set => Set(nameof(LastUsername), value);
        }

        public static string AlertsJson
        {
            get => Get(nameof(AlertsJson));
            set => Set(nameof(AlertsJson), value);
        }

        public static string QuoteOfTheDayText
        {
            get => Get(nameof(QuoteOfTheDayText));
            set => Set(nameof(QuoteOfTheDayText), value);
        }

        public static string QuoteOfTheDayAuthor
        {
            get => Get(nameof(QuoteOfTheDayAuthor));
            set => Set(nameof(QuoteOfTheDayAuthor), value);
        }

        public static DateTime LastAccessedTime
        {
            get => DateTime.TryParse(Get(nameof(LastAccessedTime)), null, System.Globalization.DateTimeStyles.RoundtripKind, out var time) ? time : DateTime.MinValue;
            set => Set(nameof(LastAccessedTime), value.ToString("o"));
        }

        public static string SessionJson
        {
            get => Get(nameof(SessionJson));
            set => Set(nameof(SessionJson), value);
        }

        /// <summary>
        /// Drops values that older versions stored under keys this version no longer reads.
        /// </summary>
        public static void FixOldVersion()
        {
            var properties = Application.Current.Properties;
            foreach (var key in new[] { "Token", "User" })
                properties.Remove(key);
        }

        // Values are stored as strings, which every properties store keeps as they are.
        static string Get(string key)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) ? value as string : null;
        }

        static void Set(string key, string value)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }
    }
}
