/*
 * Holds the CC and CH payment fields plus a CreditCard flag, and classifies a card number by
 * matching it against regular expressions from GlobalService.RegExps.
 */
using System;
using ZalveTo.Recruitment.Core.Services;
using System.Text.RegularExpressions;

namespace ZalveTo.Recruitment.Core
{
    public class PaymentMethod
    {
        /// <summary>
        /// Members have explicit values, so reordering or adding members does not change existing
        /// ones; Unknown is what GetCreditCardType returns when nothing matches.
        /// </summary>
        public enum CreditCardType
        {
            Visa = 1,
            Master = 2,
            Discover = 5,
            Unknown = -1
        }

        public PaymentMethod()
        {
        }

        public string CCNumber { get; set; }
        public string CCName { get; set; }
        public CreditCardType CCType { get; set; }
        public DateTime CCExpDate { get; set; }
        public string CHName { get; set; }
        public string CHNumber { get; set; }
        public string CHRoutingNumber { get; set; }
        public byte[] CHSignature { get; set; }
        public byte[] ImageOfCheck { get; set; }
        public bool CreditCard { get; set; }

        /// <summary>
        /// Returns Unknown for null; otherwise it tries the Visa, MasterCard and Discover patterns
        /// in that order, ignoring case, and returns the first that matches, so a number matching
        /// several patterns gets the earliest.
        /// </summary>
        public static CreditCardType GetCreditCardType(string value)
        {
            if (value == null)
            {
                return CreditCardType.Unknown;
            }
            var visa = new Regex(GlobalService.RegExps.Visa, RegexOptions.IgnoreCase);
            if (visa.Match(value).Success)
            {
                return CreditCardType.Visa;
            }

            var master = new Regex(GlobalService.RegExps.MasterCard, RegexOptions.IgnoreCase);
            if (master.Match(value).Success)
            {
                return CreditCardType.Master;
            }

            var discover = new Regex(GlobalService.RegExps.Discover, RegexOptions.IgnoreCase);
            if (discover.Match(value).Success)
            {
                return CreditCardType.Discover;
            }

            return CreditCardType.Unknown;
        }
    }

}
