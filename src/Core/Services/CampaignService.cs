/*
 * Forwards each campaign operation to its own API call object: every method creates a fresh call
 * instance, awaits it and returns the result unchanged, so the service holds no state and caches
 * nothing between calls.
 */
using System;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Domain;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core.Services
{
    public class CampaignService : ICampaignService
    {

        /// <summary>
        /// Returns Campaigns for Contact
        /// </summary>
        /// <param name="contactId"></param>
        /// <returns></returns>
        public async Task<List<Campaign>> GetCampaignsForContact(int contactId)
        {
            GetCampaignsAPICall call = new GetCampaignsAPICall();
            return await call.GetCampaigns(contactId);

        }

        /// <summary>
        /// Returns Campaign Videos
        /// </summary>
        /// <param name="contactType"></param>
        /// <returns></returns>
        public async Task<List<CampaignVideo>> GetCampaignVideos(int contactType)
        {
            GetCampaignVideosAPICall call = new GetCampaignVideosAPICall();
            // The argument is a contact type, not a contact id, and is passed straight through to
            // the video query.
            return await call.GetCampaignVideos(contactType);

        }

        // saves a new Campaign
        public async Task<Tuple<Campaign, string>> AddCampaign(Campaign campaign)
        {
            AddCampaignAPICall call = new AddCampaignAPICall();
            // The tuple from the call is returned as it is; this service neither inspects nor
            // unpacks either item.
            return await call.AddCampaign(campaign);
        }

        // modifies existing campaign
        public async Task<Tuple<Campaign, string>> SaveCampaign(Campaign campaign)
        {
            SaveCampaignAPICall call = new SaveCampaignAPICall();
            return await call.SaveCampaign(campaign);
        }
        // delete existing campaign
        public async Task<bool> DeleteCampaign(int campaignId)
        {
            DeleteCampaignAPICall call = new DeleteCampaignAPICall();
            // No campaign list is cached here, so callers holding earlier results from
            // GetCampaignsForContact must reload them themselves after a delete.
            return await call.DeleteCampaign(campaignId);
        }

        // saves Campaign Favorites
        public async Task<bool> SaveCampaignFavorites(List<CampaignFavorites> videos)
        {
            SaveCampaignFavoritesAPICall call = new SaveCampaignFavoritesAPICall();
            return await call.SaveFavorites(videos);
        }
    }
}
