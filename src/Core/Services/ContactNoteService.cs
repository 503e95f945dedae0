using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;


namespace ZalveTo.Recruitment.Core.Services
{
    public class ContactNoteService : IContactNoteService
    {
        /// <summary>
        /// Returns Contact Notes for current contact
        /// </summary>
        /// <param name="contactId"></param>
        /// <returns></returns>
        public async Task<List<ContactNote>> GetNotesForContact(int contactId)
        {
            var call = new GetContactNotesAPICall();
            var returnList = await call.GetNotes(contactId);

            returnList?.Sort((x, y) => y.DateUpdated.CompareTo(x.DateUpdated));

            return returnList;

        }

        /// <summary>
        /// Saves Contact Notes for current contact
        /// </summary>
        /// <param name="note"></param>
        /// <param name="isNew"></param>
        /// <returns></returns>
        public async Task<bool> SaveContactNote(ContactNote note, bool isNew)
        {
            var call = new SaveContactNoteAPICall();
            return await call.SaveNote(note, isNew);
        }

        /// <summary>
        /// Delete a Contact Note based on the NoteId
        /// </summary>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteContactNote(int noteId)
        {
            var call = new DeleteContactNoteAPICall();
            return await call.DeleteNote(noteId);
        }
    }
}
