/*
 * A prospect or IMD contact of the logged-in user, as the server stores it. State holds a State id
 * and ContactStatusID a ContactStatus id.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class Contact
    {
        public int ContactId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Address1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string CompanyName { get; set; }
        public string ContactStatusID { get; set; }
        public string ContactIMDNum { get; set; }
        public string ImdNum { get; set; }
        public string ThumbNail { get; set; }
        public ContactType ContactType { get; set; }
    }
}
