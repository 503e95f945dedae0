/*
 * Fetches the list of centers and hands back the whole response, so callers check its Exception
 * and status themselves, as ProductsService.ContentOf does.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetCentersAPICall : TNBaseAPICall
    {
        public GetCentersAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<List<Center>>> Execute()
        {
            return await GetAsync<List<Center>>("/Centers/");
        }
    }
}
