/*
 * Holds one email address together with its EmailType and a label.
 */
using System;

namespace ZalveTo.Recruitment.Core.Contacts
{
    public class Email
    {
        public EmailType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }
}
