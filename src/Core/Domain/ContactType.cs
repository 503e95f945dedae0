/*
 * Splits contacts into prospects and Imd entries, with their numbers 0 and 1 fixed explicitly.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public enum ContactType
    {
        Prospect = 0,
        Imd = 1,

    }
}
