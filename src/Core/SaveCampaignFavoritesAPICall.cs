/*
 * Posts a list of campaign favorites to /CampaignFavorites/; an exception on the response is
 * rethrown, and the result is true only for 200 or 201.
 */
using ZalveTo.Recruitment.Core.Domain;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
	public class SaveCampaignFavoritesAPICall : TNBaseAPICall
	{
		public SaveCampaignFavoritesAPICall()
		{
			MockResponse = false;
		}

		public async Task<bool> SaveFavorites(List<CampaignFavorites> videos)
		{
			var resp = await PostAsync("/CampaignFavorites/", videos);
			if (resp.Exception != null)
			{
				throw resp.Exception;
			}

			return resp.HttpStatusCode == HttpStatusCode.OK || resp.HttpStatusCode == HttpStatusCode.Created;
		}
	}
}
