/*
 * Fetches the campaign videos offered for one contact type, throwing any exception the call
 * recorded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class GetCampaignVideosAPICall : TNBaseAPICall
    {
        public GetCampaignVideosAPICall()
        {
            MockResponse = false;
        }

        public async Task<List<CampaignVideo>> GetCampaignVideos(int contactType)
        {
            var resp = await GetAsync<List<CampaignVideo>>("/CampaignVideos/" + contactType + "/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            // The status code is not checked here; callers get Content as it stands, which may be
            // null after a failed answer.
            return resp.Content;
        }
    }
}
