/*
 * Fetches the products of one category by its id, returning the whole response for callers such as
 * ProductsService to check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetProductsAPICall : TNBaseAPICall
    {
        public GetProductsAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<List<Product>>> Execute(int categoryId)
        {
            return await GetAsync<List<Product>>("/Products/" + categoryId + "/");
        }
    }
}
