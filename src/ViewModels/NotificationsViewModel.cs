/*
 * View model of the notification settings page; the page reads and saves the settings itself.
 */
namespace ZalveTo.Recruitment.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {
    }
}
