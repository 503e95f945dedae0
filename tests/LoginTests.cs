/*
 * Issue 2's jobs: the login screen, logging in, resuming the saved session, the harmless mistakes,
 * retrying the essentials and visiting as a guest; then the rules they rest on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wapps.Core;
using Xunit;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace QUABETO.Recruitment.Tests
{
    /// <summary>
    /// Runs in the shared "App" collection, so xUnit runs these tests one after another with the
    /// other classes in that collection, and all of them drive the same app, server and session.
    /// </summary>
    [Collection("App")]
    public class LoginTests
    {
        /// <summary>
        /// The shared fixture carries the session and the logged-in user from one test into the
        /// next, so most tests begin by logging out or logging in.
        /// </summary>
        readonly AppFixture _app;

        public LoginTests(AppFixture app)
        {
            _app = app;
        }

        (LoginViewModel vm, List<string> messages, Func<int> loggedIn) NewLogin()
        {
            var vm = new LoginViewModel();
            var messages = new List<string>();
            var loggedIn = 0;
            vm.ResultsHandler = results => messages.AddRange(results.Select(r => r.Message));
            vm.DidLoggedIn += () => loggedIn++;
            return (vm, messages, () => loggedIn);
        }

        /// <summary>
        /// Sets both fields and runs the login command inside the fixture's Run, so each attempt
        /// finishes before the assertions after it.
        /// </summary>
        void LogInWith(LoginViewModel vm, string imd, string password)
        {
            _app.Run(() =>
            {
                vm.IMDNumber = imd;
                vm.Password = password;
                vm.LoginCommand.Execute(null);
            });
        }

        [Fact]
        public void StartShowsTheLoginForm()
        {
            // Logging out first leaves no saved session, so the restarted app stays on the login
            // page.
            _app.Run(() => AuthenticationService.Logout());

            _app.Restart(screen =>
            {
                Assert.Contains("LoginPage", screen);
                Assert.Contains("IMD Number", screen);
                Assert.Contains("Password", screen);
                Assert.Contains("Visit as guest", screen);
            });
        }

        [Fact]
        public void LogInFormatsTheNumberAndLoadsTheEssentials()
        {
            _app.Run(() => AuthenticationService.Logout());
            var (vm, messages, loggedIn) = NewLogin();

            // The nine characters typed in lower case come back dashed and upper-cased as
            // 111-11-111A, and the same value becomes the session's username.
            LogInWith(vm, "11111111a", AppFixture.Password);

            Assert.Equal("111-11-111A", vm.IMDNumber);
            Assert.Empty(messages);
            Assert.Equal(1, loggedIn());
            Assert.Equal("111-11-111A", Session.Instance.User.Username);
            Assert.True(AuthenticationService.TokenIsValid);
            Assert.NotNull(GlobalService.SiteConfigs);
            Assert.NotEmpty(GlobalService.States);
        }

        [Fact]
        public void ASavedSessionIsResumedWithoutTyping()
        {
            _app.LogIn();
            Assert.Contains(Session.Instance.LoggedUserToken, Settings.SessionJson);
            var (vm, _, loggedIn) = NewLogin();

            // Only OnViewAppearing runs: the number and password come from the session saved by
            // the LogIn above.
            _app.Run(() => vm.OnViewAppearing());

            Assert.False(vm.NeedLogin);
            Assert.Equal(1, loggedIn());
            Assert.Equal(AppFixture.Imd, vm.IMDNumber);
        }

        [Fact]
        public void HarmlessMistakesShowTheirMessages()
        {
            _app.Run(() => AuthenticationService.Logout());
            var (vm, messages, loggedIn) = NewLogin();

            // Three attempts on one view model: an empty number, a number that is too short, and a
            // valid number with a wrong password; each adds exactly one message and none logs in.
            LogInWith(vm, "", AppFixture.Password);
            LogInWith(vm, "12345", AppFixture.Password);
            LogInWith(vm, AppFixture.Imd, "wrong");

            Assert.Equal(new[] { "IMD Number is required", "IMD Number is invalid", "The IMD number or password is incorrect." }, messages);
            Assert.Equal(0, loggedIn());
            Assert.False(AuthenticationService.IsLoggedIn);
        }

        [Fact]
        public void WithTheServerStoppedLoginAndStartSayConnectionErrorAndRetryLoadsTheEssentialsOnceItIsBack()
        {
            _app.Run(() => AuthenticationService.Logout());
            var (vm, messages, _) = NewLogin();
            try
            {
                // With the server stopped, the login gives one connection message; the finally
                // restarts the server so a failed assertion does not leave it down for later
                // tests.
                _app.StopServer();
                LogInWith(vm, AppFixture.Imd, AppFixture.Password);
                Assert.Equal("Connection Error. Please try again", messages.Single());
            }
            finally
            {
                _app.RestartServer();
            }

            // Logged in, the phone starts again with the server gone.
            _app.LogIn();
            try
            {
                _app.StopServer();
                _app.Restart(screen =>
                {
                    Assert.Contains("alert: Check your internet connection and try again.", screen);
                    Assert.Contains("button #BtnRetry: Retry", screen);
                    // The server restarts inside the restart callback while the retry alert is
                    // still on screen.
                    _app.RestartServer();
                    // The server is back, with none of its earlier tokens.
                    _app.Run(() => AuthenticationService.LoginAsync(AppFixture.Imd, AppFixture.Password));
                    // After the alert is dismissed, Retry loads the essentials again and reaches
                    // the home page.
                    Assert.Contains("== HomePage", _app.Phone("answer Ok", "tap Retry"));
                });
            }
            finally
            {
                _app.RestartServer();
            }
        }

        [Fact]
        public void ASavedSessionThatTheServerNoLongerKnowsOpensTheLoginPageWhereLoggingInWorks()
        {
            _app.LogIn();
            // The saved session now holds a token that the restarted server does not know.
            _app.RestartServer();

            _app.Restart(screen =>
            {
                Assert.Contains("== LoginPage", screen);
                // The unknown token must lead quietly to the login page, with no error text on
                // screen.
                Assert.DoesNotContain("error", screen);
                Assert.Contains("== HomePage", _app.Phone("type \"IMD Number\" 11111111a", "type Password secret1", "tap Login"));
            });
        }

        [Fact]
        public void VisitAsGuestShowsTheGuestWebPage()
        {
            _app.Run(() => AuthenticationService.Logout());
            // Shows the login page directly inside a navigation page, so the guest page is pushed
            // on top of it and "back" can return from the alert.
            _app.Run(() => _app.App.MainPage = new Xamarin.Forms.NavigationPage(Wapps.Forms.ViewsManager.CreateView<LoginViewModel>()));

            var screen = _app.Phone("tap \"Visit as guest\"");

            Assert.Contains("VisitAsGuestPage", screen);
            // The expected address comes from a new guest view model, so the test follows whatever
            // URL that view model builds.
            Assert.Contains(new VisitAsGuestViewModel().Url.ToString(), screen);
            // An alert opens over the page; back on it, the loaded page is not busy again.
            _app.Phone("push {\"Title\":\"Guest alert\",\"Type\":1}", "tap Delete");
            screen = _app.Phone("back");
            Assert.Contains("VisitAsGuestPage", screen);
            Assert.DoesNotContain("loading", screen);
        }

        [Theory]
        [InlineData("111-11-111A", true)]
        [InlineData("111-11-111", false)]
        [InlineData("111111-11A", false)]
        [InlineData("AB!-11-111A", false)]
        public void TheImdNumberIsThreeTwoAndFourLettersOrDigits(string number, bool valid)
        {
            // Each case tests the three-two-four grouping: a short last group, a misplaced dash
            // and a character that is not a letter or digit all fail.
            Assert.Equal(valid, User.IMDIsValid(number));
        }

        [Fact]
        public void ACallWithoutAValidTokenIsUnauthorized()
        {
            _app.LogIn();
            // Overwriting the token makes the next API call go out with a value the server
            // rejects.
            _app.Run(() => Session.Instance.LoggedUserToken = "not-a-token");
            try
            {
                var error = Assert.ThrowsAny<UnauthorizedAccessException>(() => _app.Run(() => new GetStatesAPICall().Execute()));
                Assert.NotNull(error);
            }
            finally
            {
                // Logging in again in the finally gives the following tests a valid token.
                _app.LogIn();
            }
        }
    }
}
