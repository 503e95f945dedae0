/*
 * Issue 4's jobs: settings with version and feedback, FAQs, notification settings, the change log,
 * logging out, the version check on resume and the point count; then the rule the settings rest on
 * (new settings are added, stored ones updated).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Stubs.Phone;
using Version.Plugin;
using Xunit;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace QUABETO.Recruitment.Tests
{
    /// <summary>
    /// Shares the "App" collection and its fixture with the other test classes, running one test at
    /// a time.
    /// </summary>
    [Collection("App")]
    public class SettingsTests
    {
        readonly AppFixture _app;

        public SettingsTests(AppFixture app)
        {
            _app = app;
            // Every test starts logged in; the constructor logs in again after the log-out test
            // has left the app logged out.
            _app.LogIn();
        }

        /// <summary>
        /// Resets the main page to the tab menu, goes to Home, taps Settings and returns the
        /// settings screen as text.
        /// </summary>
        string OpenSettings()
        {
            _app.Run(() => _app.App.MainPage = new TabMenuPage());
            _app.Phone("tab Home");
            return _app.Phone("tap Settings");
        }

        /// <summary>
        /// Reads one stored setting by key through the service, inside the fixture's Run; Single
        /// fails when the key is missing or appears twice.
        /// </summary>
        string Setting(string key) => _app.Run(() => SettingsService.GetSettings()).Single(s => s.Key == key).Value;

        [Fact]
        public void SettingsShowTheVersionAndDeviceAndFeedbackComposesAnEmail()
        {
            var vm = new SettingsViewModel();
            Assert.Equal("Version " + CrossVersion.Current.Version, vm.Version);
            Assert.StartsWith("Android ", vm.DeviceInfo);

            Assert.Contains(vm.DeviceInfo, OpenSettings());
            // The feedback button composes an email, and the screen text shows its subject,
            // version line and device line.
            var screen = _app.Phone("tap \"Email Us Your Feedback\"");
            Assert.Contains("[E-mail to mobile-feedback@support.example] QUABETO Mobile User Feedback", screen);
            Assert.Contains("QUABETO Mobile version: " + CrossVersion.Current.Version, screen);
            Assert.Contains("Sent from: " + vm.DeviceInfo, screen);
        }

        [Fact]
        public void FaqsListTheServersQuestionsAndAnswers()
        {
            var vm = new FAQsViewModel();
            _app.Run(() => vm.OnViewAppearing());

            // The expected FAQs come from seed.json beside the test binaries; questions and
            // answers must match it in the same order.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))["Faqs"];
            Assert.Equal(seed.Select(f => (string)f["Question"]), vm.FaqList.Select(f => f.Question));
            Assert.Equal(seed.Select(f => (string)f["Answer"]), vm.FaqList.Select(f => f.Answer));
            Assert.False(vm.ShowEmptyMessage);
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public void NotificationSettingsAreStoredOnTheServerAndPushFollowsTheSwitch()
        {
            // Reads the current email flag first, so the test checks a toggle from whatever state
            // earlier runs left.
            bool email = bool.Parse(Setting("EMAILNOTIFICATIONS"));
            OpenSettings();
            _app.Phone("tap Notifications");
            _app.Phone("tap SwitchEmail");
            // The slider at 0.3 is stored as 0.3 and shown as 30% of the video.
            _app.Phone("slide SliderPush 0.3");
            var screen = _app.Phone("tap Save");

            Assert.Contains("SettingsPage", screen);
            Assert.Equal((!email).ToString(), Setting("EMAILNOTIFICATIONS"));
            Assert.Equal(0.3, double.Parse(Setting("PUSHNOTIFICATIONPERCENT")));
            screen = _app.Phone("tap Notifications");
            Assert.Contains($"switch #SwitchEmail: {(email ? "off" : "on")}", screen);
            Assert.Contains("Notification Threshold (30% of video)", screen);

            // Switching push off unregisters it on save and stores False; switching it back on
            // registers it again under the user's name and stores True.
            _app.Phone("tap SwitchNotif");
            Assert.Contains("push unregistered", _app.Phone("tap Save"));
            Assert.Equal("False", Setting("PUSHNOTIFICATIONS"));
            _app.Phone("tap Notifications");
            _app.Phone("tap SwitchNotif");
            Assert.Contains("push registered " + Session.Instance.User.Username, _app.Phone("tap Save"));
            Assert.Equal("True", Setting("PUSHNOTIFICATIONS"));
        }

        [Fact]
        public void ChangeLogOpensTheWebViewAtTheVersionsAddress()
        {
            var vm = new SettingsViewModel();
            Dictionary<string, object> args = null;
            vm.NavigationHandler = (type, a, modal) => { Assert.Equal(typeof(WebViewViewModel), type); args = a; };

            // The command navigates to the web view; its arguments go to a new WebViewViewModel,
            // whose address ends with the current version.
            vm.NavigateChangeLogCommand.Execute(null);
            var web = new WebViewViewModel { InputArgs = args };
            web.OnViewAppearing();

            Assert.Equal($"{_app.Url}/changelog/{CrossVersion.Current.Version}", web.PageUrl);
            Assert.Equal("Change Log", web.Title);
        }

        [Fact]
        public void LogOutReturnsToTheLoginScreenAndAStartDoesNotResume()
        {
            OpenSettings();
            _app.Phone("tap \"Log Out\"");
            // Log Out asks for confirmation; answering Yes unregisters push and shows the login
            // page.
            var screen = _app.Phone("answer Yes");

            Assert.Contains("LoginPage", screen);
            Assert.Contains("push unregistered", screen);
            Assert.False(AuthenticationService.IsLoggedIn);
            var login = new LoginViewModel();
            int loggedIn = 0;
            login.DidLoggedIn += () => loggedIn++;
            // After logout a new login view model finds no saved session, so it needs a login and
            // never fires DidLoggedIn.
            _app.Run(() => login.OnViewAppearing());
            Assert.True(login.NeedLogin);
            Assert.Equal(0, loggedIn);
        }

        [Fact]
        public void OnResumeAVersionBelowTheServersMinimumAsksToUpgradeLogsOutAndOpensTheStore()
        {
            _app.Run(() => _app.App.MainPage = new TabMenuPage());
            // A sleep and resume at the current version shows no alert.
            _app.Phone("sleep");
            Assert.DoesNotContain("alert:", _app.Phone("resume"));

            // With PHONE_APP_VERSION set to 0.9, the resume check compares 0.9 with the server's
            // minimum; the finally clears the variable so later tests see the normal version.
            Environment.SetEnvironmentVariable("PHONE_APP_VERSION", "0.9");
            try
            {
                _app.Phone("sleep");
                Assert.Contains("alert: " + GlobalService.SiteConfigs.UpgradeVersionMessage, _app.Phone("resume"));
                // Answering OK opens the store page, and the user ends up logged out.
                Assert.Contains("[Opened https://play.google.com/store/apps/details?id=com.example.mobile]", _app.Phone("answer OK"));
                Assert.False(AuthenticationService.IsLoggedIn);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_APP_VERSION", null);
            }
        }

        [Fact]
        public void PointCountLoadsCenter000FirstAndSubmitLoadsTheChosenCenter()
        {
            var vm = new PointCountViewModel();
            // Appearing loads the centers and the figures for the first center, 000.
            _app.Run(() => vm.OnViewAppearing());

            Assert.Equal(new[] { "000", "100", "200" }, vm.Centers.Select(c => c.CenterId));
            Assert.Equal(0, vm.SelectedCenterIndex);
            Assert.True(vm.IsVisible);
            Assert.Equal(new double[] { 2, 3, 140, 0, 180, 100, 90, 70 },
                new[] { vm.HeadCountLeft, vm.HeadCountRight, vm.CarryOverPointsLeft, vm.CarryOverPointsRight, vm.PrevPointsLeft, vm.PrevPointsRight, vm.CurrentPointsLeft, vm.CurrentPointsRight });
            Assert.StartsWith("NEW POINTS FOR WEEK ENDING ", vm.Week2);

            // Choosing index 1 selects center 100, but its figures load only when Submit runs.
            vm.CenterItemChangedCommand.Execute(1);
            _app.Run(() => vm.SubmitCommand.Execute(null));
            Assert.Equal(new double[] { 1, 1, 30, 0, 50, 20, 25, 45 },
                new[] { vm.HeadCountLeft, vm.HeadCountRight, vm.CarryOverPointsLeft, vm.CarryOverPointsRight, vm.PrevPointsLeft, vm.PrevPointsRight, vm.CurrentPointsLeft, vm.CurrentPointsRight });
        }

        [Fact]
        public void ANewSettingIsAddedAndAStoredOneUpdated()
        {
            // A fresh key on every run keeps the setting new to the server.
            string key = "TESTSETTING" + Guid.NewGuid().ToString("N");
            _app.Run(() => SettingsService.SaveSettings(new List<AppSetting> { new AppSetting(key) { Value = "1" } }));
            var stored = _app.Run(() => SettingsService.GetSettings()).Single(s => s.Key == key);
            // A new setting gets an Id above zero once stored; saving it again with that Id
            // updates its value instead of adding a second row, which Single would catch.
            Assert.True(stored.Id > 0);

            stored.Value = "2";
            _app.Run(() => SettingsService.SaveSettings(new List<AppSetting> { stored }));
            Assert.Equal("2", _app.Run(() => SettingsService.GetSettings()).Single(s => s.Key == key).Value);
        }
    }
}
