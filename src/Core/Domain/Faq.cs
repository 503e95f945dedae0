/*
 * A frequently asked question and its answer.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class Faq
    {
        public int FaqId { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }
}
