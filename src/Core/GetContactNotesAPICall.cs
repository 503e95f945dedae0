/*
 * Fetches the notes kept about one contact, throwing any exception the call recorded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class GetContactNotesAPICall : TNBaseAPICall
    {
        public GetContactNotesAPICall()
        {
            MockResponse = false;
        }

        public async Task<List<ContactNote>> GetNotes(int contactId)
        {
            var resp = await GetAsync<List<ContactNote>>("/ContactNotes/" + contactId + "/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            // The status code is not checked, so a failed answer can still yield whatever Content
            // holds, possibly null.
            return resp.Content;
        }
    }
}
