/*
 * Fetches product categories, at the root or under one parent, returning the whole response for
 * callers such as ProductsService to check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetProductCategoriesAPICall : TNBaseAPICall
    {
        public GetProductCategoriesAPICall()
        {
            MockResponse = false;
        }

        // The root categories, or the sub-categories of parentId.
        public async Task<IRestResponse<List<ProductCategory>>> Execute(int? parentId = null)
        {
            // A null parentId asks for /ProductCategories/, while parentId 7 asks for
            // /ProductCategories/7/.
            return await GetAsync<List<ProductCategory>>(parentId == null ? "/ProductCategories/" : "/ProductCategories/" + parentId + "/");
        }
    }
}
