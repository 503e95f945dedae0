/*
 * Labels for a related person on a contact, numbered from 0, with Other as 2.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public enum RelationshipType
    {
        SignificantOther,
        Child,
        Other,
    }
}
