/*
 * Holds one postal address with its AddressType, a free-text label, and street, city, region,
 * country and postal code as plain strings.
 */
using System;
namespace ZalveTo.Recruitment.Core.Contacts
{
    public class Address
    {
        public AddressType Type { get; set; }
        public string Label { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
    }
}
