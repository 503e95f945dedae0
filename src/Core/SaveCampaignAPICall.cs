/*
 * Sends a campaign to /Campaigns/ with PUT and returns either the campaign parsed from the reply
 * or the API error message, leaving the other tuple item null.
 */
using ZalveTo.Recruitment.Core.Domain;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest.Deserialization;

namespace ZalveTo.Recruitment.Core
{
	public class SaveCampaignAPICall : TNBaseAPICall
	{
		public SaveCampaignAPICall()
		{
			MockResponse = false;
		}

		public async Task<Tuple<Campaign, string>> SaveCampaign(Campaign campaign)
		{
			// The untyped PostAsync overload is used so PUT can be chosen and the body parsed
			// afterward as Campaign or ApiError.
			var resp = await PostAsync("/Campaigns/", campaign, HttpMethod.Put);
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            var deserializer = new JsonNetDeserializer();
            string msg = null;
			Campaign newCampaign = null;

			if (resp.HttpStatusCode == HttpStatusCode.OK ||
				resp.HttpStatusCode == HttpStatusCode.Created)
			{
				newCampaign = await deserializer.DeserializeAsync<Campaign>(resp.RawContent);
            }
			else
			{
				var error = await deserializer.DeserializeAsync<ApiError>(resp.RawContent);
				msg = error.Message;
			}

            return new Tuple<Campaign, string>(newCampaign, msg);
		}
	}
}
