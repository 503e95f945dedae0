/*
 * Issue 3's jobs: the Home tab, browsing the recruitment menu, playing and downloading a video, web
 * pages and alerts; then the rules they rest on (video address resolution, unread count).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;
using ZalveTo;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace QUABETO.Recruitment.Tests
{
    [Collection("App")]
    public class HomeTests
    {
        readonly AppFixture _app;
        /// <summary>
        /// Every navigation is kept in order, unlike CrmHost, which keeps only the latest. The list
        /// starts empty for each test because xUnit creates a new instance per test.
        /// </summary>
        readonly List<(Type vm, Dictionary<string, object> args, bool modal)> _navigations = new List<(Type, Dictionary<string, object>, bool)>();

        public HomeTests(AppFixture app)
        {
            _app = app;
            _app.LogIn();
        }

        /// <summary>
        /// Sets only the navigation handler, so a page needing dialogs gets them from its caller.
        /// </summary>
        T Watch<T>(T vm) where T : BaseViewModel
        {
            vm.NavigationHandler = (type, args, modal) => _navigations.Add((type, args, modal));
            return vm;
        }

        /// <summary>
        /// Single throws unless exactly one menu item has this title.
        /// </summary>
        static MenuElement Menu(string title) => IOC.Get<IMenuService>().MenuList.Single(m => m.MenuItem == title);

        RecruitmentViewModel Open(MenuElement root)
        {
            var vm = Watch(new RecruitmentViewModel { InputArgs = new Dictionary<string, object> { { "RootItem", root } } });
            _app.Run(() => vm.OnViewAppearing());
            return vm;
        }

        [Fact]
        public void HomeListsTheServersRecruitmentMenuAndTheQuoteOfTheDay()
        {
            // The roots are read without OnViewAppearing, straight after construction.
            var vm = new HomeViewModel();

            Assert.Equal(new[] { "Recruiting", "Training", "Company News", "About Us" }, vm.RecruitmentRoots.Select(r => r.MenuItem));
            Assert.Equal(new[] { "Welcome", "The Opportunity", "Membership Benefits" }, vm.RecruitmentRoots[0].Items.Select(i => i.MenuItem));
            var quotes = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))["Quotes"];
            // The expected quote is the one at index DayOfYear modulo the number of seeded quotes.
            // For example, day 45 with 7 quotes gives index 3.
            var expected = quotes[DateTime.Today.DayOfYear % quotes.Count()];
            var quote = IOC.Get<IQuoteService>().TodaysQuote;
            Assert.Equal((string)expected["QuoteText"], quote.QuoteText);
            Assert.Equal((string)expected["QuoteAuthor"], quote.QuoteAuthor);
            _app.Run(() => _app.App.MainPage = new TabMenuPage());
            var screen = _app.Phone("tab Home");
            Assert.Contains($"\"{quote.QuoteText}\"", screen);
            // The Home screen shows the quote wrapped in quotation marks, and its fifth row.
            Assert.Contains("row 4: Point Count", screen);
        }

        [Fact]
        public void AMenuItemOpensItsChildrenAndAChildWithoutVideoDrillsDown()
        {
            var vm = Open(Menu("Recruiting"));

            Assert.Equal("Recruiting", vm.Title);
            Assert.Equal(new[] { "Welcome", "The Opportunity", "Membership Benefits" }, vm.MenuRows.Select(r => r.Title));
            Assert.True(vm.MenuRows[0].IsVideo);
            // A row with a video plays it, while a root row opens another menu level.
            Assert.True(vm.MenuRows[1].IsRoot);

            vm.GoToRecruitmentPage(vm.MenuRows[1].MenuItem);
            // Single also checks that exactly one navigation happened.
            var (type, args, modal) = _navigations.Single();
            Assert.Equal(typeof(RecruitmentViewModel), type);
            var child = Open((MenuElement)args["RootItem"]);
            Assert.Equal(new[] { "How It Works", "Compensation Plan" }, child.MenuRows.Select(r => r.Title));
        }

        [Fact]
        public void AVideoRowPlaysTheResolvedMp4AndDownloadSavesIt()
        {
            var row = Open(Menu("The Opportunity")).MenuRows[0];
            row.GoToVideoCommand.Execute(row.MenuItem);
            var (type, args, modal) = _navigations.Single();
            Assert.Equal(typeof(VideoViewModel), type);
            // The video page opens as a modal.
            Assert.True(modal);

            var video = Watch(new VideoViewModel { InputArgs = args, Dialogs = UserDialogs.Instance });
            _app.Run(() => video.OnViewAppearing());
            // The menu's video address is served through the test server's wistia files path, as
            // the 540 file.
            Assert.Equal(_app.Url + "/api/wistia/files/wv02howitworks-540.mp4", video.MediaPlayer.Media.Mrl);
            Assert.True(video.AutoPlay);
            Assert.Equal("How It Works", video.Title);

            // Emptied so that the toast check below finds this download's toast.
            lock (UserDialogsImpl.Toasts) UserDialogsImpl.Toasts.Clear();
            _app.Run(() => video.DownloadFile());
            // The file name is the title with spaces turned into underscores: "How It Works"
            // becomes "How_It_Works.mp4".
            string saved = Path.Combine(PhonePlatform.DataDir, "files", "How_It_Works.mp4");
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "sample.mp4")), File.ReadAllBytes(saved));
            lock (UserDialogsImpl.Toasts) Assert.Contains("Video file downloaded and saved successfully.", UserDialogsImpl.Toasts);

            // Closing releases the player and its engine; appearing again makes new ones.
            var (player, engine) = (video.MediaPlayer, video.LibVLC);
            _app.Run(() => video.OnViewDisappearing());
            // A zero NativeReference on both means the player and its engine were released.
            Assert.Equal((IntPtr.Zero, IntPtr.Zero), (player.NativeReference, engine.NativeReference));
            _app.Run(() => video.OnViewAppearing());
            Assert.NotEqual(IntPtr.Zero, video.MediaPlayer.NativeReference);
            // Closes the second player as well.
            _app.Run(() => video.OnViewDisappearing());
        }

        // A home row's cell follows its item when the item changes.
        [Fact]
        public void AHomeRowsCellFollowsItsItem()
        {
            CollapsingCellItem row = null;
            CollapsingCell cell = null;
            _app.Run(() =>
            {
                // The Home view is built on the main thread, and its ListView is found by name.
                var list = Wapps.Forms.ViewsManager.CreateView<HomeViewModel>().FindByName<ListView>("ListView");
                row = ((IEnumerable<CollapsingCellItem>)list.ItemsSource).First();
                cell = (CollapsingCell)list.ItemTemplate.CreateContent();
                // The item is changed only after it becomes the binding context, so the cell has
                // to follow those later changes.
                cell.BindingContext = row;
                row.IsExpanded = true;
                row.NavigationItemList = new List<NavigationItem>();
            });
            Assert.True(cell.IsExpanded);
            // The cell holds the very list assigned to the item.
            Assert.Same(row.NavigationItemList, cell.NavigationItemList);
        }

        [Fact]
        public void AnHtmlMenuItemOpensTheWebViewWithItsAddressAndTitle()
        {
            var home = Watch(new HomeViewModel());
            var news = home.RecruitmentRoots.Single(r => r.MenuItem == "Company News");
            Assert.True(news.IsExternalHtml);

            home.GoToWebViewPage(news);
            var (type, args, _) = _navigations.Single();
            Assert.Equal(typeof(WebViewViewModel), type);
            var web = new WebViewViewModel { InputArgs = args };
            web.OnViewAppearing();
            // The page address is the server URL followed by the item's path.
            Assert.Equal(_app.Url + "/pages/news", web.PageUrl);
            Assert.Equal("Company News", web.Title);
        }

        [Fact]
        public void APushedAlertRaisesTheBadgeOpensTheAlertsScreenWhichMarksItReadAndDeleteRemovesIt()
        {
            _app.Run(() =>
            {
                // Every stored alert is removed and one read-state-free earlier alert is added, so
                // the badge starts at a known count of one.
                foreach (var a in AlertsManager.Shared.GetAlerts().ToList()) AlertsManager.Shared.DeleteAlert(a);
                AlertsManager.Shared.AddAlert(new Alert { Id = "earlier", Title = "Earlier alert", Date = DateTime.Now.AddHours(-1) });
            });
            _app.Run(() => _app.App.MainPage = new TabMenuPage());
            Assert.Contains("toolbar: [Notifications (1)] [Settings]", _app.Phone("show"));
            var badge = IOC.Get<IBadgeCounter>();
            var raised = new List<int>();
            // Records the badge value at the moment each alert arrives.
            Action<Alert> arrived = alert => raised.Add(badge.Badge);
            AlertsManager.Shared.AlertArrived += arrived;
            string screen;
            try
            {
                screen = _app.Phone("push {\"Title\":\"New training video\",\"SubTitle\":\"Building Your Team\",\"Type\":1}");
            }
            finally
            {
                // Unsubscribed in finally, so the handler does not stay attached to the shared
                // AlertsManager for later tests.
                AlertsManager.Shared.AlertArrived -= arrived;
            }

            // Two at arrival: the earlier alert plus the pushed one.
            Assert.Equal(new[] { 2 }, raised);
            Assert.Contains("AlertsPage", screen);
            Assert.Contains("row 0: New training video | Building Your Team", screen);
            // Showing the alerts screen brings the badge down to 0.
            Assert.Contains("badge 0", screen);
            Assert.True(string.IsNullOrEmpty(_app.App.PendingAlertId));
            Assert.DoesNotContain("New training video", _app.Phone("tap Delete"));
            Assert.Equal(new[] { "earlier" }, AlertsManager.Shared.GetAlerts().Select(a => a.Id));
            // The count is gone from the toolbar even though the earlier alert remains, because
            // the badge went to 0 when the screen opened.
            Assert.Contains("toolbar: [Notifications] [Settings]", _app.Phone("back"));
        }

        [Fact]
        public void VideoAddressesResolveToTheBestQualityTheDownloadPageOffers()
        {
            var menu = IOC.Get<IMenuService>();

            // The welcome video resolves to its 720 file and the compensation plan to its 360
            // file, the best each download page offers.
            Assert.Equal(Consts.VideoHostAddress + "/files/wv01welcome-720.mp4", Menu("Welcome").VideoUrl);
            Assert.Equal(Consts.VideoHostAddress + "/files/wv03compplan-360.mp4", Menu("Compensation Plan").VideoUrl);
            // The list comes back with its video addresses already resolved.
            Assert.Equal(Consts.VideoHostAddress + "/files/wv01welcome-720.mp4",
                _app.Run(async () => (await menu.GetMenuList()).Single(m => m.MenuItem == "Welcome").VideoUrl));
            // A web page address rather than a video's resolves to an empty string.
            Assert.Equal("", _app.Run(() => menu.ResolveVideoUrl(_app.Url + "/pages/about")));
        }
    }
}
