/*
 * Fetches terms and conditions three ways: by member type with financing and application type as
 * parameters, from a fixed /terms/4 path, and as financing terms produced by posting the
 * application. The first two return the response unchecked; the financing call rethrows carried
 * exceptions and reduces the reply to either terms or an error message.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;
using ZalveTo.Recruitment.Core.Rest.Deserialization;

namespace ZalveTo.Recruitment.Core
{
    public class GetTermsAndConditionsAPICall : TNBaseAPICall
    {
        public GetTermsAndConditionsAPICall()
        { }

        public async Task<IRestResponse<TermsAndConditions>> Execute(int memberType, bool isFinanced, int applicationTypeId)
        {
            // bool.ToString gives True or False, so memberType 2, isFinanced true and
            // applicationTypeId 3 request /terms/2 with isFinanced=True and applicationTypeId=3.
            var parameters = new System.Collections.Generic.Dictionary<string, string>()
            {
                { "isFinanced", isFinanced.ToString() },
                { "applicationTypeId", applicationTypeId.ToString() }
            };

            return await GetAsync<TermsAndConditions>("/terms/" + memberType.ToString(), parameters);
        }

        public async Task<IRestResponse<TermsAndConditions>> GetAchTermsAsync()
        {
            return await GetAsync<TermsAndConditions>("/terms/4");
        }

        public async Task<Tuple<TermsAndConditions, string>> GetFinancingTermsAsync(Application application)
        {
            var content = application.GetApplicationData(false);
            var resp = await PostAsync("/FinancingTerms/", content);
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            var deserializer = new JsonNetDeserializer();
            string msg = null;

            TermsAndConditions terms = null;
            // On 200 or 201 the raw response body becomes the terms text without parsing, tagged
            // with the application's member type; any other status yields null terms and the
            // ApiError message.
            if (resp.HttpStatusCode == HttpStatusCode.OK || resp.HttpStatusCode == HttpStatusCode.Created)
            {
                terms = new TermsAndConditions();
                terms.Content = resp.RawContent;
                terms.MembershipType = application.GetMemberType();
            }
            else
            {
                var error = await deserializer.DeserializeAsync<ApiError>(resp.RawContent);
                msg = error.Message;
            }

            return new Tuple<TermsAndConditions, string>(terms, msg);
        }
    }
}
