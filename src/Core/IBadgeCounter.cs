/*
 * Contract for reading and setting a single numeric badge count.
 */
namespace ZalveTo.Recruitment.Core
{
    public interface IBadgeCounter
    {
        int Badge { get; set; }
    }
}
