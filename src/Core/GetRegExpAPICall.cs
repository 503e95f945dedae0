/*
 * Fetches the server's list of named patterns, throwing any exception the call recorded but not
 * checking the status code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class GetRegExpAPICall : TNBaseAPICall
    {
        public GetRegExpAPICall()
        {
            MockResponse = false;
        }

        public async Task<List<RegExp>> Execute()
        {
            var resp = await GetAsync<List<RegExp>>("/RegExps/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            return resp.Content;
        }

        /// <summary>
        /// One entry of the list, holding a Key and a Value exactly as the server sends them.
        /// </summary>
        public class RegExp
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }
    }
}
