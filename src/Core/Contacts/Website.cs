/*
 * Holds one website address as a plain string.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public class Website
    {
        public string Address { get; set; }
    }
}
