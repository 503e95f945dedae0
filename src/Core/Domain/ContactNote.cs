/*
 * A note the user keeps about a contact.
 */
using System;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class ContactNote
    {
        public int ContactNoteId { get; set; }
        public int ContactId { get; set; }
        public string Note { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
