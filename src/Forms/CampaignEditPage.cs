/*
 * The page registered for CampaignEditViewModel; nothing navigates there, so it shows nothing.
 */
namespace ZalveTo.Recruitment.Forms
{
    public class CampaignEditPage : TNContentPage
    {
    }
}
