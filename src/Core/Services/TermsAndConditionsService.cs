/*
 * Fetches terms and conditions from the API for three cases: the current application's general
 * terms, ACH terms and financing terms. General and financing terms are fetched on every call,
 * while ACH terms are cached in AchTermsAndConditions after the first non-null load. The general
 * and ACH lookups log errors and return null, but the financing lookup lets errors propagate.
 */
using System;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;
using QUABETO.Recruitment.Core.Common.Exceptions;
using QUABETO.Recruitment.Core.Helpers;

namespace ZalveTo.Recruitment.Core.Services
{
    public class TermsAndConditionsService : ITermsAndConditionsService
    {
        public TermsAndConditions AchTermsAndConditions { get; set; }
        public TermsAndConditionsService()
        {
        }

        public async Task<TermsAndConditions> GetTermsAndConditions()
        {
            try
            {
                var apiCall = new GetTermsAndConditionsAPICall();
                // The request is keyed by the current application's member type as an int, its
                // financing flag and its ApplicationTypeId, so
                // ApplicationService.CurrentApplication must be set.
                var response = await apiCall.Execute((int)ApplicationService.CurrentApplication.GetMemberType(), 
                                                    ApplicationService.CurrentApplication.IsFinanced,
                                                    ApplicationService.CurrentApplication.ApplicationTypeId);

                if (response != null)
                {
                    return response.Content;
                }
            }
            catch (Exception e) when (!(e is UnauthorizedAccessException)) { Logger.Error(e, "GetTermsAndConditions", null); }
            return null;
        }
        public async Task<TermsAndConditions> GetAchTermsAndConditionsAsync()
        {
            TermsAndConditions termsResult = null;
            try
            {
                // Only a non-null result stays cached. A null response, null content or a failure
                // leaves the cache empty, so the next call tries again.
                if (AchTermsAndConditions == null)
                {
                    var apiCall = new GetTermsAndConditionsAPICall();
                    var response = await apiCall.GetAchTermsAsync();

                    if (response != null)
                    {
                        AchTermsAndConditions = response.Content;
                        termsResult = AchTermsAndConditions;
                    }

                }
                else
                {
                    termsResult = AchTermsAndConditions;
                }
            }
            catch (Exception e) when (!(e is UnauthorizedAccessException)) { Logger.Error(e, "GetTermsAndConditions", null); }
            return termsResult;
        }

        /// <summary>
        /// The API returns a pair: Item1 is the terms and Item2 is an error message. A non-empty
        /// message becomes a ServiceCallException, and API exceptions are not caught here.
        /// </summary>
        public async Task<TermsAndConditions> GetFinancingTermsAndConditions(Application application)
        {
            var apiCall = new GetTermsAndConditionsAPICall();
            var termsResult = await apiCall.GetFinancingTermsAsync(application);

            if (termsResult != null)
            {
                if (string.IsNullOrEmpty(termsResult.Item2))
                    return termsResult.Item1;
                else
                    throw new ServiceCallException(termsResult.Item2);
            }
            return null;
        }
    }
}
