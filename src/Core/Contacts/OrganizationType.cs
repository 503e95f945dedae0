/*
 * Labels for a contact's organization entry: Work is 0 and Other is 1.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public enum OrganizationType
    {
        Work,
        Other,
    }
}
