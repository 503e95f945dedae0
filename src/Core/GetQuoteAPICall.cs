/*
 * Fetches the quote of the day and returns the whole response, leaving Exception and status checks
 * to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetQuoteAPICall : TNBaseAPICall
    {
        public GetQuoteAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<Quote>> Execute()
        {
            return await GetAsync<Quote>("/Quotes/");
        }
    }
}
