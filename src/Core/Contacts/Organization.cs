/*
 * Holds one organization entry: its type, label, name, and the contact's title there.
 */
using System;

namespace ZalveTo.Recruitment.Core.Contacts
{
    public class Organization
    {
        public OrganizationType Type { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string ContactTitle { get; set; }
    }
}
