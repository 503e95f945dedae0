/*
 * The quote of the day.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class Quote
    {
        public string QuoteText { get; set; }
        public string QuoteAuthor { get; set; }
    }
}
