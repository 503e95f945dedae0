/*
 * Holds one phone number as a string with its PhoneType and a label.
 */
using System;

namespace ZalveTo.Recruitment.Core.Contacts
{
    public class Phone
    {
        public PhoneType Type { get; set; }
        public string Label { get; set; }
        public string Number { get; set; }
    }
}
