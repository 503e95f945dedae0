/*
 * Contract for loading the list of centers asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface ICenterService
    {
        Task<List<Center>> LoadCenters();
    }
}
