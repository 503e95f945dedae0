/*
 * Holds a saved campaign with its sponsor, host and videos, and builds a short display label from
 * its update date and name.
 */
using System;
using System.Collections.Generic;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class Campaign
    {
        /// <summary>
        /// This is the longest name shown in full. Longer names are cut to 27 characters plus
        /// "...", so the name part of the label stays at 30 characters.
        /// </summary>
        const int MaxLength = 30;
        public int CampaignId { get; set; }
        public int ContactId { get; set; }
        public string CampaignName { get; set; }
        public string CampaignURL { get; set; }
        public string SponsorName { get; set; }
        public string SponsorSSNOrIDEnc { get; set; }
        public string HostName { get; set; }
        public string HostSSNOrIDEnc { get; set; }
        public string FromName { get; set; }
        public bool SponsorLR { get; set; }
        public bool SavingsGuide { get; set; }
        public List<CampaignVideo> CampaignVideos { get; set; }
        public DateTime DateUpdated { get; set; }

        /// <summary>
        /// The date uses the current culture's short date format "d". A 40-character name becomes
        /// its first 27 characters followed by "...", while a name of exactly 30 characters is kept
        /// whole. A null CampaignName throws.
        /// </summary>
        public string CampaignNameAndDate
        {
            get
            {
                string nameAndDate = "";
                nameAndDate = DateUpdated.ToString("d") + " - ";
                if (CampaignName.Length > MaxLength)
                {
                    nameAndDate = nameAndDate + CampaignName.Substring(0, MaxLength - 3) + "...";
                }
                else
                {
                    nameAndDate = nameAndDate + CampaignName;
                }
                return nameAndDate;
            }
        }
    }
}
