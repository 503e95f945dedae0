/*
 * Deletes one contact note by its id and reports whether the server answered 200 or 204.
 */
using System.Net;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class DeleteContactNoteAPICall : TNBaseAPICall
    {
        public DeleteContactNoteAPICall()
        {
            MockResponse = false;
        }

        public async Task<bool> DeleteNote(int noteId)
        {
            var resp = await DeleteAsync<object>("/ContactNotes/" + noteId + "/");
            // A recorded exception is thrown, while any other status, such as 404, just gives
            // false.
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            return resp.HttpStatusCode == HttpStatusCode.OK || resp.HttpStatusCode == HttpStatusCode.NoContent;
        }
    }
}
