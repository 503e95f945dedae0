/*
 * Fetches the Point for one center, whose id goes straight into the path, returning the whole
 * response for the caller to check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetPointsAPICall : TNBaseAPICall
    {
        public GetPointsAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<Point>> Execute(string centerId)
        {
            return await GetAsync<Point>("/Points/" + centerId + "/");
        }
    }
}
