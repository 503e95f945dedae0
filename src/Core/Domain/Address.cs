/*
 * Plain data holder for name, email, street, city, state, zip code, phone and business fields. It
 * has no JSON attributes, so serialization uses the property names as written. Cart creates one
 * each for shipping and billing.
 */
namespace ZalveTo.Recruitment.Core
{
    public class Address
    {
        public Address()
        {

        }

        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string HomePhone { get; set; }

        public string SSN { get; set; }
        public string BusinessName { get; set; }
        public string ZipCode { get; set; }
        public string FaxPhone { get; set; }
        public string BusinessPhone { get; set; }
    }
}
