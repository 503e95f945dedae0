/*
 * Contract for contact statuses, with an asynchronous fetch and a settable ContactStatuses list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Domain = ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface IContactStatusService
    {
        List<ContactStatus> ContactStatuses { get; set; }

        Task<List<ContactStatus>> GetContactStatuses();
    }
}
