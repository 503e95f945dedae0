/*
 * Carries a single video id, with no other data or behavior.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class CampaignFavorites
    {
        public int videoID { get; set; }
    }
}
