/*
 * Contract for fetching terms and conditions of three kinds: general, ACH and financing.
 */
using System.Threading.Tasks;
using Domain = ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface ITermsAndConditionsService
    {
        /// <summary>
        /// A settable property that sits alongside the asynchronous ACH fetch.
        /// </summary>
        TermsAndConditions AchTermsAndConditions { get; set; }
        Task<TermsAndConditions> GetTermsAndConditions();
        Task<TermsAndConditions> GetAchTermsAndConditionsAsync();
        /// <summary>
        /// Financing terms depend on the application passed in, unlike the other two fetches.
        /// </summary>
        Task<TermsAndConditions> GetFinancingTermsAndConditions(Domain.Application application);
    }
}
