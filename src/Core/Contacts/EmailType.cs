/*
 * Labels for a contact's email address. Home is 0 here while Work is 0 in AddressType, so the two
 * enums' numbers differ.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public enum EmailType
    {
        Home,
        Work,
        Other,
    }
}
