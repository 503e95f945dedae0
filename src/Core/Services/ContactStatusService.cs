/*
 * Fetches contact statuses and rethrows the exception a failed response carries; on success it
 * stores the content in ContactStatuses, which GlobalService.LoadEssentials then copies into its
 * own static list.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public class ContactStatusService : IContactStatusService
    {
        public List<ContactStatus> ContactStatuses { get; set; }

        /// <summary>
        /// Queries and caches Contact Statuses
        /// </summary>
        /// <returns></returns>
        public async Task<List<ContactStatus>> GetContactStatuses()
        {
            var call = new GetContactStatusesAPICall();
            var response = await call.Execute();

            if (response.Exception != null)
            {
                // Throwing here skips the assignment below, so a failure keeps the previously
                // cached statuses.
                throw response.Exception;
            }

            ContactStatuses = response.Content;

            return ContactStatuses;
        }
    }
}
