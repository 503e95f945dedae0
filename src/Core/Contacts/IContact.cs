/*
 * A contact of the device's address book.
 */
using System.Collections.Generic;

namespace ZalveTo.Recruitment.Core.Contacts
{
    /// <summary>
    /// Every member only has a getter, and a contact can carry several addresses, emails, phones
    /// and organizations.
    /// </summary>
    public interface IContact
    {
        string Id { get; }
        string FirstName { get; }
        string LastName { get; }
        IEnumerable<Address> Addresses { get; }
        IEnumerable<Email> Emails { get; }
        IEnumerable<Phone> Phones { get; }
        IEnumerable<Organization> Organizations { get; }
    }
}
