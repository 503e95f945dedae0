/*
 * Fetches the financing terms for a membership type and a state. It sends a GET to the
 * FinancingRates endpoint through the inherited GetAsync helper and returns the typed REST
 * response to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using ZalveTo.Recruitment.Core;
using QUABETO.Recruitment.Core.Domain;


namespace QUABETO.Recruitment.Core.APICalls
{       

    /// <summary>
    ///
    /// API Call to get the Financing Terms 
    ///
    /// </summary>
    public class GetFinancingTermsAPICall: TNBaseAPICall
    {

        /// Class constructor
        public GetFinancingTermsAPICall()
        {

        }

        /// <summary>
        ///
        /// Execute the Financing Terms Call
        ///
        /// </summary>
        public async Task<ZalveTo.Recruitment.Core.Rest.IRestResponse<List<FinancingTerms>>> Execute(int applicationTypeId, int stateId)
        {

            // The application type id goes under the memberShipType key, and both ids are sent as
            // decimal text.
            IDictionary<string, string> paramsRequest = new Dictionary<string, string>
            {
               { "memberShipType",applicationTypeId.ToString()  },
               { "stateid", stateId.ToString()  }
            };

            return await GetAsync<List<FinancingTerms>>("FinancingRates", paramsRequest);


        }

    
    }
}
