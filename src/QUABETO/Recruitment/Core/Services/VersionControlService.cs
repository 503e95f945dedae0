/*
 * Checks the running app against the minimum version that the site configuration sets for its
 * platform. If the app is too old, it shows the configured upgrade message, logs the user out,
 * opens the platform's store page and returns false. Missing site configuration also returns
 * false, so callers should go on only when the result is true.
 */
using System;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;

namespace QUABETO.Recruitment.Core.Services
{
    public class VersionControlService
    {
        public static async Task<bool> Validate()
        {
            var siteConfig = GlobalService.SiteConfigs;
            if (siteConfig == null)
            {
                return false;
            }

            //Valida Version de iOS y Android
            var minVersion = Device.RuntimePlatform == "Android" ? siteConfig.MinDroidVersion : siteConfig.MinIOSVersion;
            if (!FUtils.VersionIsValid(minVersion))
            {
                // Awaited so that logout and the store page come only after the user dismisses the
                // alert.
                await FUtils.GetCurrentPage().DisplayAlert("", siteConfig.UpgradeVersionMessage, "OK");
                AuthenticationService.Logout();
                string webSite = "https://play.google.com/store/apps/details?id=com.example.mobile";
                if (Device.RuntimePlatform == "iOS")
                    webSite = "https://itunes.apple.com/us/app/example-mobile/id0000000000?mt=8";
                Device.OpenUri(new Uri(webSite));
                return false;
            }

            return true;
        }
    }
}
