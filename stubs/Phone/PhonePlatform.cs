// Stands in for the phone's Xamarin.Forms platform (Forms.Init and the renderers' share of the work): platform services, device info, saved properties, dialogs, page appearing, focus, scrolling, web views and list cells.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Phone
{
    public static partial class PhonePlatform
    {
        public static readonly Size ScreenSize = new Size(360, 640);
        static readonly HttpClient Http = new HttpClient();
        static readonly ConditionalWeakTable<Element, object> Attached = new ConditionalWeakTable<Element, object>();
        static readonly ConditionalWeakTable<WebView, string> WebSources = new ConditionalWeakTable<WebView, string>();
        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        static readonly PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        static List<Page> _shown = new List<Page>();
        static Page _laidOut;
        static bool _ready;

        public static string DataDir { get; private set; }
        public static bool QuitRequested { get; set; }
        public static TimeSpan IdleMax = TimeSpan.FromSeconds(30);

        // What the device showed since the last command (an SMS composer, an opened address...).
        public static readonly List<string> Notices = new List<string>();
        // What the device keeps showing (badge, orientation, push registration...), by key.
        public static readonly SortedDictionary<string, string> Status = new SortedDictionary<string, string>();
        // Forms dialogs on screen: AlertArguments or ActionSheetArguments, the newest last.
        public static readonly List<object> Dialogs = new List<object>();
        public static VisualElement Focused { get; private set; }
        // Renderers the app part adds: called once for each element when it first shows.
        public static readonly List<Action<Element>> Renderers = new List<Action<Element>>();

        public static void Init(string dataDir = null)
        {
            if (_ready)
                return;
            _ready = true;
            DataDir = dataDir ?? Environment.GetEnvironmentVariable("PHONE_DATA_DIR");
            if (string.IsNullOrEmpty(DataDir))
                DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".recruitment-phone");
            Directory.CreateDirectory(DataDir);
            MainThread.Init();
            Device.PlatformServices = new Services();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, Resources>();
            DependencyService.Register<IDeserializer, Deserializer>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
            InitDevice();
        }

        // The device services the app asks for (Services.cs, once the app builds).
        static partial void InitDevice();

        public static void Show(string notice)
        {
            lock (Notices) Notices.Add(notice);
        }

        // Drains the main thread until the app is idle; false when max passed first.
        public static bool RunUntilIdle(TimeSpan? max = null) => MainThread.RunUntilIdle(max ?? IdleMax, Layout);

        // Runs an action on the main thread, then until idle.
        public static void Run(Action action, TimeSpan? max = null)
        {
            MainThread.Post(action);
            RunUntilIdle(max);
        }

        public static void Wait(TimeSpan time)
        {
            MainThread.RunFor(time, Layout);
            RunUntilIdle();
        }

        // The page on top: the last modal page, else the main page.
        public static Page RootPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                return main?.Navigation.ModalStack.LastOrDefault() ?? main;
            }
        }

        // The root page and, inside it, the pages shown (navigation's current page, the current tab...).
        public static List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var page = RootPage; page != null;)
            {
                chain.Add(page);
                page = page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail)
                    : page is IPageContainer<Page> c ? c.CurrentPage : null;
            }
            return chain;
        }

        public static Page CurrentPage => Chain().LastOrDefault();

        // The platform's pass: pages appear and disappear, new elements get their renderers. True when it changed something.
        internal static bool Layout()
        {
            if (Application.Current == null)
                return false;
            bool changed = false;
            var chain = Chain();
            foreach (var page in _shown.Where(p => !chain.Contains(p)).Reverse().ToList())
            {
                page.SendDisappearing();
                changed = true;
            }
            var old = _shown;
            _shown = chain;
            var appearing = chain.Where(p => !old.Contains(p)).ToList();
            // Android builds a page's toolbar again when the page appears, which drops the badges drawn on its items;
            // all are dropped before any page appears, since a container makes its current page appear too.
            foreach (var tool in appearing.SelectMany(p => p.ToolbarItems))
                Screen.Badges.Remove(tool);
            foreach (var page in chain)
            {
                Enable(page);
                if (appearing.Contains(page))
                {
                    page.SendAppearing();
                    changed = true;
                }
            }
            var root = chain.FirstOrDefault();
            if (root != null && root != _laidOut)
            {
                _laidOut = root;
                root.Layout(new Rectangle(Point.Zero, ScreenSize));
            }
            int before = Attachments;
            Screen.Walk(Attach, names: false);
            return changed || Attachments != before;
        }

        static int Attachments;

        static void Enable(Element element)
        {
            if (element is VisualElement ve && !ve.IsPlatformEnabled)
                PlatformEnabled.SetValue(ve, true);
        }

        // A renderer for each element the first time it shows.
        static void Attach(Element element)
        {
            Enable(element);
            if (element is WebView web)
                Browse(web);
            if (Attached.TryGetValue(element, out _))
                return;
            Attached.Add(element, null);
            Attachments++;
            if (element is VisualElement ve)
                ve.FocusChangeRequested += (s, e) => { if (e.Focus) Focus(ve); else if (Focused == ve) Focus(null); e.Result = true; };
            if (element is ScrollView scroll)
                scroll.ScrollToRequested += (s, e) => MainThread.Post(() => ((IScrollViewController)scroll).SendScrollFinished());
            if (element is Cell cell)
            {
                cell.SendAppearing();
                if (cell.Parent is ListView list)
                    list.SendCellAppearing(cell);
            }
            foreach (var renderer in Renderers)
                renderer(element);
        }

        // The web view loads its source: Navigating (which the app may cancel), then Navigated.
        static void Browse(WebView web)
        {
            string address = web.Source is HtmlWebViewSource html ? "html:" + html.Html : Screen.Address(web.Source);
            if (WebSources.TryGetValue(web, out var shown) && shown == address)
                return;
            WebSources.AddOrUpdate(web, address);
            if (web.Source is HtmlWebViewSource h)
                Navigate(web, h.BaseUrl ?? "about:blank", false);
            else if (address != null)
                Navigate(web, address);
        }

        // A link followed in a web view (or its first load).
        public static void Navigate(WebView web, string url, bool navigating = true)
        {
            var source = new UrlWebViewSource { Url = url };
            if (navigating)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                ((IWebViewController)web).SendNavigating(args);
                if (args.Cancel)
                    return;
            }
            if (web.Source is UrlWebViewSource u && u.Url != url || web.Source == null)
            {
                WebSources.AddOrUpdate(web, url);
                web.Source = source;
            }
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }

        // The keyboard focus moves (Focused / Unfocused events, as a renderer raises them).
        public static void Focus(VisualElement element)
        {
            if (Focused == element)
                return;
            var old = Focused;
            Focused = element;
            if (old != null)
                ((IElementController)old).SetValueFromRenderer(IsFocusedKey, false);
            if (element != null)
                ((IElementController)element).SetValueFromRenderer(IsFocusedKey, true);
        }

        // The phone's back button: a dialog is dismissed, else the page handles it, else a modal page or a navigation page pops.
        public static void Back()
        {
            var app = Application.Current;
            var top = app?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (top != null)
            {
                if (!top.SendBackButtonPressed())
                    app.MainPage.Navigation.PopModalAsync();
            }
            else if (app?.MainPage != null && !app.MainPage.SendBackButtonPressed())
                Show("[Back at the first page: the app would close]");
        }

        class Services : IPlatformServices
        {
            public bool IsInvokeRequired => !MainThread.IsMainThread;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);
            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
                => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 14, NamedSize.Subtitle => 16,
                NamedSize.Title => 24, _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store(Path.Combine(DataDir, "store"));
            public void OpenUriAction(Uri uri) => Show($"[Opened {uri}]");
            public void StartTimer(TimeSpan interval, Func<bool> callback) => MainThread.StartTimer(interval, callback);
            public void QuitApplication() => QuitRequested = true;

            // Text takes ~8 by 20 a line; other views take a modest fixed size.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text = Screen.TextOf(view) ?? "";
                double width = Math.Min(Math.Max(text.Length * 8, 40), double.IsInfinity(widthConstraint) ? ScreenSize.Width : widthConstraint);
                double height = view is ListView || view is WebView || view is TableView ? 300 : 20 * Math.Max(1, Math.Ceiling(text.Length * 8 / Math.Max(width, 1)));
                return new SizeRequest(new Size(width, height));
            }
        }

        class PhoneDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(ScreenSize.Width * 3, ScreenSize.Height * 3);
            public override Size ScaledScreenSize => ScreenSize;
            public override double ScalingFactor => 3;
        }

        class Resources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Application.Properties, kept in the data folder so that a restart of the phone keeps them.
        class Deserializer : IDeserializer
        {
            static string File => Path.Combine(DataDir, "PropertyStore.forms");
            static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!System.IO.File.Exists(File))
                    return Task.FromResult<IDictionary<string, object>>(null);
                try
                {
                    using (var stream = System.IO.File.OpenRead(File))
                        return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[phone] cannot read the saved properties: " + e.Message);
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (typeof(Deserializer))
                {
                    var tmp = File + ".tmp";
                    using (var stream = System.IO.File.Create(tmp))
                        Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                    System.IO.File.Move(tmp, File, true);
                }
                return Task.CompletedTask;
            }
        }

        // The app's isolated storage: a folder in the data folder.
        class Store : IIsolatedStorageFile
        {
            readonly string _root;
            public Store(string root) { _root = root; Directory.CreateDirectory(root); }
            string P(string path) => Path.Combine(_root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(P(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(P(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(P(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
        }
    }
}
