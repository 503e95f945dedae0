/*
 * Terms and conditions text from the server, and the kind of member they were fetched for.
 */
namespace ZalveTo.Recruitment.Core
{
    public class TermsAndConditions
    {
        public string Content { get; set; }
        public MemberType MembershipType { get; set; }
    }
}
