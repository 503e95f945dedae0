/*
 * Deletes a campaign by its id on the server and reports whether the server answered 200 or 204.
 */
using System.Net;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class DeleteCampaignAPICall : TNBaseAPICall
    {
        public DeleteCampaignAPICall()
        {
            MockResponse = false;
        }

        public async Task<bool> DeleteCampaign(int campaignId)
        {
            var resp = await DeleteAsync<object>("/Campaigns/" + campaignId + "/");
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
