/*
 * Fetches the financing terms for an application type and state by running a new API call on each
 * request and returning the Content of its response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUABETO.Recruitment.Core.APICalls;
using QUABETO.Recruitment.Core.Domain;

namespace QUABETO.Recruitment.Core.Services
{
    public class FinancingTermsService : IFinancingTermsService
    {
        public FinancingTermsService()
        {

        }

        public async Task<List<FinancingTerms>> GetFinancingTerms(int applicationTypeId, int stateId)
        {
            var getFinancingTermsCall = new GetFinancingTermsAPICall();

            var result = await getFinancingTermsCall.Execute(applicationTypeId, stateId);
            // A null response gives null, not an empty list, so callers must check for null before
            // using the terms.
            if (result != null)
            {
                return result.Content;
            }

            return null;
        }
    }
}
