/*
 * Fetches the frequently asked questions and returns the whole response, leaving Exception and
 * status checks to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetFaqsAPICall : TNBaseAPICall
    {
        public GetFaqsAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<List<Faq>>> Execute()
        {
            return await GetAsync<List<Faq>>("/Faqs/");
        }
    }
}
