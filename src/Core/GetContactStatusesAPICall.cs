/*
 * Fetches the contact statuses whose ids Contact.ContactStatusID holds, returning the whole
 * response for callers to check Exception and status.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetContactStatusesAPICall : TNBaseAPICall
    {
        public GetContactStatusesAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<List<ContactStatus>>> Execute()
        {
            return await GetAsync<List<ContactStatus>>("/ContactStatuses/");
        }
    }
}
