/*
 * Static helpers for form view models. They reformat typed numbers into dash-separated groups,
 * parse card expiry dates and map the display names of states and option lists to their ids. The
 * field formatters write back only when the formatted text differs, so a setter that triggers
 * formatting settles after one extra pass. Each id lookup returns null for a null or empty name.
 */
using System;
using System.Globalization;
using System.Linq;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using QUABETO.Recruitment.Core;

namespace ZalveTo.Recruitment.ViewModels
{
    public static class VMUtils
    {
        public static void FormatPhoneField(Field field)
        {
            // A null or empty value is left untouched.
            var val = field.Value.ToEmptyString();
            if (string.IsNullOrEmpty(val))
                return;

            var formated = ApplyPhoneFormat(val);
            if (val == formated)
                return;

            field.Value = formated;
        }

        /// <summary>
        /// Dashes go at index 3 and index 7, and the result is cut to 12 characters. For example,
        /// "5551234567" becomes "555-1234567", then "555-123-4567".
        /// </summary>
        public static string ApplyPhoneFormat(string phoneNumber)
        {
            var val = phoneNumber.ToUpper();
            val = val.Replace("-", "");
            if (val.Length >= 4)
                val = val.Insert(3, "-");
            if (val.Length >= 8)
                val = val.Insert(7, "-");
            if (val.Length >= 13)
                val = val.Substring(0, 12);
            return val;
        }

        /// <summary>
        /// Uppercases the value, removes dashes and spaces, and regroups it as 3-2-rest, capped at
        /// 11 characters. For example, "123456789" becomes "123-45-6789".
        /// </summary>
        public static string FormatSSNOrIMD(string val)
        {
            val = val.ToUpper().Replace("-", "").Replace(" ", "");
            if (val.Length >= 4)
                val = val.Insert(3, "-");
            if (val.Length >= 7)
                val = val.Insert(6, "-");
            if (val.Length >= 12)
                val = val.Substring(0, 11);
            return val;
        }

        public static void FormatSSNOrIMDField(Field field)
        {
            var val = "";
            // A null or empty field value is treated as an empty string.
            if (!string.IsNullOrEmpty((string)field.Value))
                val = (string)field.Value;

            val = val.ToUpper().Replace("-", "").Replace(" ", "");
            if (val.Length >= 4)
                val = val.Insert(3, "-");
            if (val.Length >= 7)
                val = val.Insert(6, "-");
            if (val.Length >= 12)
                val = val.Substring(0, 11);
            var strVal = field.Value.ToEmptyString();
            // The formatted value is compared with the field's current text, so a field that is
            // already formatted is not written.
            if (val != strVal)
            {
                field.Value = val;
            }
        }

        /// <summary>
        /// Adds a third dash at index 11 and caps the result at 15 characters. For example,
        /// "ABC12345678901" becomes "ABC-12345678901", then "ABC-12-345678901", then
        /// "ABC-12-3456-78901", then "ABC-12-3456-789".
        /// </summary>
        public static void FormatSSNOrIMDOrIMDExtendedField(Field field)
        {
            var val = "";
            if (!string.IsNullOrEmpty((string)field.Value))
                val = (string)field.Value;

            val = val.ToUpper().Replace("-", "").Replace(" ", "");
            if (val.Length >= 4)
                val = val.Insert(3, "-");
            if (val.Length >= 7)
                val = val.Insert(6, "-");
            if (val.Length >= 12)
                val = val.Insert(11, "-");
            if (val.Length >= 16)
                val = val.Substring(0, 15);
            var strVal = field.Value.ToEmptyString();
            if (val != strVal)
            {
                field.Value = val;
            }
        }

        public static void FormatSSNField(Field field)
        {
            var val = "";
            if (!string.IsNullOrEmpty((string)field.Value))
                val = (string)field.Value;

            // Unlike the SSN-or-IMD formatters, this one removes dashes but keeps spaces.
            val = val.ToUpper().Replace("-", "");
            if (val.Length >= 4)
                val = val.Insert(3, "-");
            if (val.Length >= 7)
                val = val.Insert(6, "-");
            if (val.Length >= 12)
                val = val.Substring(0, 11);
            var strVal = field.Value.ToEmptyString();
            if (val != strVal)
            {
                field.Value = val;
            }
        }

        /// <summary>
        /// Null becomes "" rather than throwing, which is what the comparisons above rely on.
        /// </summary>
        public static string ToEmptyString(this object obj)
        {
            return obj != null ? obj.ToString() : "";
        }

		public static string GetStateId(string stateName)
		{
            if (string.IsNullOrEmpty(stateName))
                return null;

            // The match is on the exact display name.
            var state = GlobalService.States.FirstOrDefault(p => p.Name == stateName);
            return state.Id;
        }

        public static string GetSalaryPerId(string salaryPerName)
        {
            if (string.IsNullOrEmpty(salaryPerName))
                return null;

            // Each option lookup reads its list from the current application and matches the exact
            // display name.
            var app = ApplicationService.CurrentApplication;
            var list = app.GetSalaryPerList();
            var option = list.FirstOrDefault(a => a.Name == salaryPerName);
            return option.Id;
        }

        public static string GetLivingStatusId(string livingStatusName)
        {
            if (string.IsNullOrEmpty(livingStatusName))
                return null;

            var app = ApplicationService.CurrentApplication;
            var list = app.GetLivingStatusList();
            var option = list.FirstOrDefault(a => a.Name == livingStatusName);
            return option.Id;
        }

        public static string GetContactReachingId(string contactReachingName)
        {
            if (string.IsNullOrEmpty(contactReachingName))
                return null;

            var app = ApplicationService.CurrentApplication;
            var list = app.GetContactReachingList();
            var option = list.FirstOrDefault(a => a.Name == contactReachingName);
            return option.Id;
        }

        /// <summary>
        /// Accepts only the MM/yyyy shape in the invariant culture, which gives the first day of
        /// that month. Any other input, including null, returns null.
        /// </summary>
        public static DateTime? TryParseExpirationDate(string value)
        {
            if (value == null)
                return null;

            string[] formats = { "MM/yyyy" };
            DateTime parsedDate;

            if (DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                return parsedDate;
            return null;
        }
    }
}
