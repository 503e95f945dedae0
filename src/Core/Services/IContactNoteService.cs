/*
 * Contract for reading, saving and deleting the notes attached to a contact, keyed by integer ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface IContactNoteService
    {
        Task<List<ContactNote>> GetNotesForContact(int contactId);
        /// <summary>
        /// One method covers both cases, and the caller's isNew flag tells the implementation
        /// whether the note is new.
        /// </summary>
        Task<bool> SaveContactNote(ContactNote note, bool isNew);
        Task<bool> DeleteContactNote(int noteId);
    }
}
