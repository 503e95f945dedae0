/*
 * Groups a person with lists of phones and payments; the constructor fills all three, so they
 * start empty rather than null.
 */
using System.Collections.Generic;
using QUABETO.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class ApplicationModel
    {
        public Person Person { get; set; }
        public List<Phone> Phones { get; set; }
        public List<Payment> Payments { get; set; }

        public ApplicationModel()
        {
            Phones = new List<Phone>();
            Payments = new List<Payment>();
            Person = new Person();
        }
    }
}
