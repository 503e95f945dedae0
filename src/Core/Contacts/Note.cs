/*
 * Holds the text of a single note as one string.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public class Note
    {
        public string Contents { get; set; }
    }
}
