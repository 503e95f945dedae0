/*
 * Membership levels with explicit numbers. The zero default is Premium and None is 2.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public enum MembershipType
    {
        Premium = 0,
        Standard = 1,
        None = 2
    }
}
