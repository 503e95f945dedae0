/*
 * Loads the state list from /States/ through the base GET helper and rethrows an exception carried
 * on the response; it returns Content without checking the status code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class GetStatesAPICall : TNBaseAPICall
    {
        public GetStatesAPICall()
        { }

        public async Task<List<State>> Execute()
        {
            var resp = await GetAsync<List<State>>("/States/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            return resp.Content;
        }
    }
}
