/*
 * Fetches the contacts of one contact type, throwing any exception the call recorded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class GetContactsAPICall : TNBaseAPICall
    {
        public GetContactsAPICall()
        {
            MockResponse = false;
        }

        public async Task<List<Contact>> GetContacts(int contactType)
        {
            var resp = await GetAsync<List<Contact>>("/Contacts/" + contactType + "/");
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
