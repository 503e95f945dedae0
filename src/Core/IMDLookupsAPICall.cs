/*
 * Looks up a contact at /IMDLookups/{imdNo}/, with imdNo inserted as given, and returns either the
 * deserialized Contact or the API error message, leaving the other tuple item null.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest.Deserialization;

namespace ZalveTo.Recruitment.Core
{
    public class IMDLookupsAPICall : TNBaseAPICall
    {
        public IMDLookupsAPICall()
        {
            MockResponse = false;
        }

        public async Task<Tuple<Contact, string>> GetImdLookup(string imdNo)
        {
            var resp = await GetAsync($"/IMDLookups/{imdNo}/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            var deserializer = new JsonNetDeserializer();
            string msg = null;
            Contact contact = null;

            // Only 200 counts as found here, unlike the save calls that also accept 201; the
            // untyped GET is used so the body can be parsed as either Contact or ApiError.
            if (resp.HttpStatusCode == HttpStatusCode.OK)
            {
                contact = await deserializer.DeserializeAsync<Contact>(resp.RawContent);
            }
            else
            {
                var error = await deserializer.DeserializeAsync<ApiError>(resp.RawContent);
                msg = error.Message;
            }

            return new Tuple<Contact, string>(contact, msg);
        }
    }
}
