/*
 * Labels for the kind of address on a contact. Work is 0, Home is 1 and Other is 2.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public enum AddressType
    {
        Work,
        Home,
        Other,
    }
}
