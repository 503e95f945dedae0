/*
 * Fetches the menu entries as the server lists them, returning the whole response so callers check
 * Exception and status themselves.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetMenuAPICall : TNBaseAPICall
    {
        public GetMenuAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<List<MenuElement>>> Execute()
        {
            return await GetAsync<List<MenuElement>>("/Menus/");
        }
    }
}
