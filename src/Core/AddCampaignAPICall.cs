/*
 * Posts a new campaign to the server and returns a pair: the stored campaign in Item1 on success,
 * or the server's error message in Item2 otherwise.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest.Deserialization;

namespace ZalveTo.Recruitment.Core
{
    public class AddCampaignAPICall : TNBaseAPICall
    {
        public AddCampaignAPICall()
        {
            MockResponse = false;
        }

        public async Task<Tuple<Campaign, string>> AddCampaign(Campaign item)
        {
            var resp = await PostAsync("/Campaigns/", item);
            // A recorded exception is rethrown rather than turned into a message, so callers must
            // catch it as well as check Item2.
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            var deserializer = new JsonNetDeserializer();
            string msg = null;
            Campaign added = null;

            // Only 200 and 201 count as success; any other status, such as 400, is read as an
            // ApiError, leaving Item1 null.
            if (resp.HttpStatusCode == HttpStatusCode.OK ||
                resp.HttpStatusCode == HttpStatusCode.Created)
            {
                added = await deserializer.DeserializeAsync<Campaign>(resp.RawContent);
            }
            else
            {
                var error = await deserializer.DeserializeAsync<ApiError>(resp.RawContent);
                msg = error.Message;
            }

            return new Tuple<Campaign, string>(added, msg);
        }
    }
}
