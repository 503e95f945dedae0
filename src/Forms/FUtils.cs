/*
 * Helpers for the Forms layer: the page on top, delayed work on the main thread, the app's version
 * and device, the contact type last shown, and removing the page below the current one.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Forms
{
    public static class FUtils
    {
        public static ContactType LatestContactType { get; set; }

        /// <summary>
        /// The page the user sees: the top modal page, else the current tab's or navigation
        /// stack's top page, starting from root (the main page when null).
        /// </summary>
        public static Page GetCurrentPage(Page root = null)
        {
            var page = root ?? Xamarin.Forms.Application.Current.MainPage;
            if (root == null && page.Navigation.ModalStack.Count > 0)
                page = page.Navigation.ModalStack.Last();

            if (page is MultiPage<Page> multiPage)
                return GetCurrentPage(multiPage.CurrentPage);
            if (page is NavigationPage navigationPage)
                return GetCurrentPage(navigationPage.CurrentPage);
            return page;
        }

        public static void InvokeOnMainThreadAfterDelay(TimeSpan delay, Action action)
        {
            Device.StartTimer(delay, () =>
            {
                Device.BeginInvokeOnMainThread(action);
                return false;
            });
        }

        public static string GetAppVersion()
        {
            return Version.Plugin.CrossVersion.Current.Version;
        }

        public static string GetDeviceAndOSInfo()
        {
            return Device.RuntimePlatform + " " + Plugin.DeviceInfo.CrossDeviceInfo.Current.Version;
        }

        /// <summary>
        /// True when the app's version is at least minVersion.
        /// </summary>
        public static bool VersionIsValid(string minVersion)
        {
            return System.Version.Parse(GetAppVersion()) >= System.Version.Parse(minVersion);
        }

        public static void RemovePreviousPage()
        {
            var navigation = GetCurrentPage().Navigation;
            var stack = navigation.NavigationStack;
            if (stack.Count > 1)
                navigation.RemovePage(stack[stack.Count - 2]);
        }
    }
}
