/*
 * Shows the app version and device details, computed once in the constructor, and offers logout
 * and a change-log link. Logout unregisters push notifications for the logged-in user before
 * logging out, while that user can still be read. The change-log address is
 * SiteConfigs.ChangeLogUrl used as a format string with the current app version as its argument.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Version.Plugin;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        IMenuService _menuService;
        public SettingsViewModel() 
        {
            _menuService = IOC.Get<IMenuService>();
            Version = "Version " + FUtils.GetAppVersion();
            DeviceInfo = FUtils.GetDeviceAndOSInfo();
        }

        string _version;
        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }

        string _deviceInfo;
        public string DeviceInfo
        {
            get { return _deviceInfo; }
            set { SetProperty(ref _deviceInfo, value); }
        }

        ICommand _logoutComand;
        public ICommand LogoutCommand => _logoutComand ?? (_logoutComand = new Command(() => Logout()));

        ICommand _navigateChangelog;
        public ICommand NavigateChangeLogCommand => _navigateChangelog ?? (_navigateChangelog = new Command(() => NavigateChangeLog()));

        void Logout()
        {
            // This runs before Logout so that GetLoggedInUser still returns the user; the
            // null-conditional passes null when no one is logged in.
            PushNotificationsManager.Shared.Unregister(AuthenticationService.GetLoggedInUser()?.Username);
            AuthenticationService.Logout();
        }

        void NavigateChangeLog()
        {
            // The current version fills the {0} placeholder of the configured URL.
            var url = string.Format(GlobalService.SiteConfigs.ChangeLogUrl, CrossVersion.Current.Version);
            var webItem = new WebPageItem { Url = url, Title = "Change Log" };

            var args = new Dictionary<string, object>();
            args["WebItem"] = webItem;
            NavigateTo<WebViewViewModel>(args);
        }
    }
}
