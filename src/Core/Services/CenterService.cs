/*
 * Fetches the center list and rethrows any exception the response carries; otherwise it stores the
 * content in Centers and returns that same list.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public class CenterService : ICenterService
    {
        public List<Center> Centers { get; set; }

        // loads Centers from server and caches them
        public async Task<List<Center>> LoadCenters()
        {
            var call = new GetCentersAPICall();
            var response = await call.Execute();

            if (response.Exception != null)
            {
                throw response.Exception;
            }

            // Only reached on success, so a failed load leaves the previous Centers value in
            // place.
            Centers = response.Content;

            return Centers;
        }
    }
}
