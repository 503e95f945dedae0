/*
 * Alert kinds: Campaign is 0 and Announcement is 1.
 */
namespace ZalveTo.Recruitment.Core
{
    public enum AlertType
    {
        Campaign,
        Announcement
    }
}
