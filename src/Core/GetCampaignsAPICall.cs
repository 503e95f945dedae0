/*
 * Fetches the campaigns of one contact, throwing any exception the call recorded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class GetCampaignsAPICall : TNBaseAPICall
    {
        public GetCampaignsAPICall()
        {
            MockResponse = false;
        }

        public async Task<List<Campaign>> GetCampaigns(int contactId)
        {
            var resp = await GetAsync<List<Campaign>>("/Campaigns/" + contactId + "/");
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
