/*
 * Posts a new contact to the server and returns a pair: the stored contact in Item1 on success, or
 * the server's error message in Item2 otherwise.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest.Deserialization;

namespace ZalveTo.Recruitment.Core
{
    public class AddContactAPICall : TNBaseAPICall
    {
        public AddContactAPICall()
        {
            MockResponse = false;
        }

        public async Task<Tuple<Contact, string>> AddContact(Contact item)
        {
            var resp = await PostAsync("/Contacts/", item);
            // A recorded exception is rethrown rather than turned into a message, so callers must
            // handle both outcomes.
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            var deserializer = new JsonNetDeserializer();
            string msg = null;
            Contact added = null;

            // Only 200 and 201 count as success; any other status, such as 409, is read as an
            // ApiError, and Item1 stays null.
            if (resp.HttpStatusCode == HttpStatusCode.OK ||
                resp.HttpStatusCode == HttpStatusCode.Created)
            {
                added = await deserializer.DeserializeAsync<Contact>(resp.RawContent);
            }
            else
            {
                var error = await deserializer.DeserializeAsync<ApiError>(resp.RawContent);
                msg = error.Message;
            }

            return new Tuple<Contact, string>(added, msg);
        }
    }
}
