/*
 * Contract for campaign calls: listing campaigns for a contact, listing videos by contact type,
 * adding, saving and deleting campaigns, and saving favorite videos.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface ICampaignService
    {
        Task<List<Domain.Campaign>> GetCampaignsForContact(int contactId);
        /// <summary>
        /// contactType is a plain int, so a ContactType value must be cast, for example Imd as 1.
        /// </summary>
        Task<List<CampaignVideo>> GetCampaignVideos(int contactType);
        /// <summary>
        /// Add and save both return the campaign paired with a string in one tuple.
        /// </summary>
        Task<Tuple<Campaign, string>> AddCampaign(Campaign campaign);
        Task<Tuple<Campaign, string>> SaveCampaign(Campaign campaign);
        Task<bool> DeleteCampaign(int campaignId);
        Task<bool> SaveCampaignFavorites(List<CampaignFavorites> videos);
    }
}
