/*
 * Contract for fetching the financing terms that apply to one application type in one state, both
 * given as integer ids.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using QUABETO.Recruitment.Core.Domain;

namespace QUABETO.Recruitment.Core.Services
{
    public interface IFinancingTermsService
    {
        Task<List<FinancingTerms>> GetFinancingTerms(int applicationTypeId, int stateId);
    }
}
