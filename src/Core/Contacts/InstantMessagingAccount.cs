/*
 * Holds one instant messaging account: the service, a label for that service, and the account
 * name.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public class InstantMessagingAccount
    {
        public InstantMessagingService Service { get; set; }
        public string ServiceLabel { get; set; }
        public string Account { get; set; }
    }
}
