/*
 * A web page to open in the web view, with the title its page shows.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class WebPageItem
    {
        public string Url { get; set; }
        public string Title { get; set; }
    }
}
