/*
 * Labels for the kind of phone number on a contact, numbered from 0 in the order declared, so
 * Mobile is 5.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public enum PhoneType
    {
        Home,
        HomeFax,
        Work,
        WorkFax,
        Pager,
        Mobile,
        Other
    }
}
