/*
 * Fetches the app settings list from the server, throwing any exception the call recorded; the
 * status code is not checked, so Content may be null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class GetSettingsAPICall : TNBaseAPICall
    {
        public GetSettingsAPICall()
        {
            MockResponse = false;
        }

        public async Task<List<AppSetting>> Execute()
        {
            var resp = await GetAsync<List<AppSetting>>("/AppSettings/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            return resp.Content;
        }
    }
}
