// Stands in for the phone's device services that the app binds through IOC and DependencyService: orientation, messaging, downloads, files, badge, address book, keyboard, push, calendar, signature pad, toolbar badges, camera; and for the video player's renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using LibVLCSharp.Shared;
using Ninject.Modules;
using Plugin.Media;
using Plugin.Media.Abstractions;
using QUABETO.Recruitment.Core.Common;
using Xamarin.Forms;
using ZalveTo.Recruitment;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Contacts;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.Forms.Common.Video;
using Address = ZalveTo.Recruitment.Core.Contacts.Address;
using ContactPhone = ZalveTo.Recruitment.Core.Contacts.Phone;

namespace Stubs.Phone
{
    public static partial class PhonePlatform
    {
        static partial void InitDevice()
        {
            ZalveTo.IOC.Load(new PhoneModule());
            DependencyService.Register<IOpenCalendarService, Calendar>();
            DependencyService.Register<ISignaturePadText, SignaturePad>();
            DependencyService.Register<IToolbarItemBadgeService, ToolbarBadges>();
            CrossMedia.Current = new Camera();
            Renderers.Add(e => (e as SignatureView)?.InternalSetup(() => new MemoryStream(SignaturePad.Of((SignatureView)e).Png())));
            Renderers.Add(VideoRenderer.Attach);
            Screen.Views.Add(e => e is SignatureView sv ? new[] { "signature", null, SignaturePad.Of(sv).Describe() } : null);
            Commands.Verbs["draw"] = SignaturePad.Draw;
            Commands.Verbs["push"] = Push.Arrive;
            Commands.OnQuit = () =>
            {
                var app = Application.Current;
                app?.SendSleep();
                app?.SavePropertiesAsync();
            };
        }
    }

    public class PhoneModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IOrientationHandler>().ToConstant(new Orientation());
            Bind<IMessagingHelper>().ToConstant(new Messaging());
            Bind<IFileDownloader>().ToConstant(new Downloader());
            Bind<IFileSaver>().ToConstant(new FileSaver());
            Bind<IBadgeCounter>().ToConstant(new BadgeCounter());
            Bind<IAddressBookHelper>().ToConstant(new AddressBook());
            Bind<IGlobalHelper>().ToConstant(new GlobalHelper());
            Bind<INotificable>().ToConstant(new PushService());
            Bind<IUserDialogs>().ToConstant(UserDialogs.Instance);
        }
    }

    class Orientation : IOrientationHandler
    {
        string _before = "portrait";
        public void ForceLandscape() => Set("landscape");
        public void ForcePortrait() => Set("portrait");
        public void RestoreOrientation() => Set(_before);

        void Set(string orientation)
        {
            PhonePlatform.Status.TryGetValue("orientation", out var now);
            _before = now ?? "portrait";
            PhonePlatform.Status["orientation"] = orientation;
            Device.Info.CurrentOrientation = orientation == "landscape" ? Xamarin.Forms.Internals.DeviceOrientation.Landscape : Xamarin.Forms.Internals.DeviceOrientation.Portrait;
        }
    }

    class Messaging : IMessagingHelper
    {
        public bool SendSms(string to, string body) { PhonePlatform.Show($"[SMS to {to}] {body}"); return true; }
        public bool SendEmail(string recipient, string subject, string body) { PhonePlatform.Show($"[E-mail to {recipient}] {subject}: {body}"); return true; }
        public bool MakePhoneCall(string number, string name = null) { PhonePlatform.Show($"[Calling {number}{(name == null ? "" : $" ({name})")}]"); return true; }
    }

    class Downloader : IFileDownloader
    {
        static readonly HttpClient Http = new HttpClient();

        public Task<byte[]> DownloadFile(string fileUrl) => Http.GetByteArrayAsync(fileUrl);

        public async Task<int> DownloadFile(string fileUrl, IProgress<DownloadBytesProgress> progress)
        {
            using (var response = await Http.GetAsync(fileUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? -1, received = 0;
                string name = Path.GetFileName(new Uri(fileUrl).LocalPath);
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    var buffer = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        received += n;
                        progress?.Report(new DownloadBytesProgress(name, received, total < 0 ? received : total));
                    }
                }
                progress?.Report(new DownloadBytesProgress(name, received, received));
                return (int)received;
            }
        }
    }

    class FileSaver : IFileSaver
    {
        public void SaveFile(string fileName, byte[] buffer)
        {
            string dir = Path.Combine(PhonePlatform.DataDir, "files");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, Path.GetFileName(fileName));
            File.WriteAllBytes(path, buffer);
            PhonePlatform.Show($"[Saved {path} ({buffer.Length} bytes)]");
        }
    }

    class BadgeCounter : IBadgeCounter
    {
        int _badge;
        public int Badge
        {
            get => _badge;
            set { _badge = value; PhonePlatform.Status["badge"] = value.ToString(); }
        }
    }

    class GlobalHelper : IGlobalHelper
    {
        public void HideKeyboard() => PhonePlatform.Focus(null);

        public void SendEmail(string to, string subject, string htmlBody)
        {
            string text = Regex.Replace(htmlBody ?? "", @"<\s*(br|/p|/div|/li)\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", "")).Trim();
            PhonePlatform.Show($"[E-mail to {to}] {subject}\n{text}");
        }
    }

    class PushService : INotificable
    {
        public event Action<string> RegisterRemoteNotificationsFailed;
        public event Action RegisterRemoteNotificationsSucceeded;
        public event Action<string> UnRegisterRemoteNotificationsFailed;
        public event Action UnRegisterRemoteNotificationsSucceeded;

        public void RegisterForRemoteNotifications(string tag)
        {
            PhonePlatform.Status["push"] = "registered " + tag;
            MainThread.Post(() => RegisterRemoteNotificationsSucceeded?.Invoke());
        }

        public void Unregister(string tag = "")
        {
            PhonePlatform.Status["push"] = "unregistered";
            MainThread.Post(() => UnRegisterRemoteNotificationsSucceeded?.Invoke());
        }
    }

    class Calendar : IOpenCalendarService
    {
        public void OpenCalendar() => PhonePlatform.Show("[Calendar opened]");
    }

    class ToolbarBadges : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
            => Screen.Badges.AddOrUpdate(item, value);
    }

    // The camera hands over the phone's photo (check.png), copied into the data folder as the photo taken.
    class Camera : IMedia
    {
        int _taken;
        /// <summary>
        /// Always true here, unlike Plugin.Media, whose IsCameraAvailable reports whether the
        /// device has a camera it can use.
        /// </summary>
        public bool IsCameraAvailable => true;

        /// <summary>
        /// The options are ignored and no camera opens. Each call copies check.png from beside the
        /// program to photos/photo&lt;n&gt;.png in the data folder, with n counting up from 1 for
        /// this Camera, and overwrites any file of that name. It never gives null. Plugin.Media
        /// instead stores the picture by the options' directory and name, and gives null when the
        /// user cancels.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            string dir = Path.Combine(PhonePlatform.DataDir, "photos");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, $"photo{++_taken}.png");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "check.png"), path, true);
            PhonePlatform.Show($"[Camera: photo taken, {path}]");
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }
    }

    // The phone's address book (addressbook.json in the data folder, else the one shipped beside the phone).
    class AddressBook : IAddressBookHelper
    {
        List<DeviceContact> _all, _matches;
        public int PageSize { get; set; } = 20;
        public int CurrentPage { get; set; }

        public void Reload(string criteria = null)
        {
            if (_all == null)
            {
                string path = Path.Combine(PhonePlatform.DataDir, "addressbook.json");
                if (!File.Exists(path))
                    path = Path.Combine(AppContext.BaseDirectory, "addressbook.json");
                _all = JsonSerializer.Deserialize<List<DeviceContact>>(File.ReadAllText(path));
            }
            _matches = _all.Where(c => string.IsNullOrWhiteSpace(criteria) || c.DisplayName.IndexOf(criteria.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(c => c.LastName).ThenBy(c => c.FirstName).ToList();
            CurrentPage = 0;
        }

        public List<IContact> GetNextPageOfContacts()
        {
            if (_matches == null)
                Reload();
            var page = _matches.Skip(CurrentPage * PageSize).Take(PageSize).ToList<IContact>();
            CurrentPage++;
            return page;
        }
    }

    class DeviceContact : IContact
    {
        string _displayName;
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get => _displayName ?? $"{FirstName} {LastName}".Trim(); set => _displayName = value; }
        public IEnumerable<Address> Addresses { get; set; } = new List<Address>();
        public IEnumerable<Email> Emails { get; set; } = new List<Email>();
        public IEnumerable<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
        public IEnumerable<Organization> Organizations { get; set; } = new List<Organization>();
        public IEnumerable<Note> Notes { get; set; } = new List<Note>();
        public IEnumerable<Website> Websites { get; set; } = new List<Website>();
        public IEnumerable<InstantMessagingAccount> InstantMessagingAccounts { get; set; } = new List<InstantMessagingAccount>();
        public IEnumerable<Relationship> Relationships { get; set; } = new List<Relationship>();
    }

    // The signature pad: the phone is SignatureView's renderer; strokes drawn with `draw`, the image a PNG.
    class SignaturePad : ISignaturePadText
    {
        const int W = 300, H = 120;
        static readonly ConditionalWeakTable<SignatureView, SignaturePad> Pads = new ConditionalWeakTable<SignatureView, SignaturePad>();
        static string _caption;
        int _strokes;

        public void TextPad(string text) => _caption = text;

        public static SignaturePad Of(SignatureView view) => Pads.GetValue(view, v => new SignaturePad());

        public string Describe() => $"{(_caption == null ? "" : _caption + ", ")}{(_strokes == 0 ? "empty" : $"{_strokes} stroke(s)")}";

        public static void Draw(string target)
        {
            var item = target.Trim().Length == 0
                ? Screen.Walk().FirstOrDefault(i => i.Element is SignatureView) ?? throw new CommandException("no signature pad on the screen")
                : Commands.Find(Commands.Word(ref target), i => i.Element is SignatureView, "signature pad");
            Of((SignatureView)item.Element)._strokes++;
        }

        // A grey-scale PNG, stored without compression, with one wavy stroke per draw.
        public byte[] Png()
        {
            var raw = new byte[(W + 1) * H];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    raw[y * (W + 1) + 1 + x] = 255;
            for (int s = 0; s < _strokes; s++)
                for (int x = 10; x < W - 10; x++)
                {
                    int y = H / 2 + (int)(30 * Math.Sin((x + 37 * s) / (12.0 + 3 * s))) + 5 * s % 20;
                    for (int d = -1; d <= 1; d++)
                        if (y + d >= 0 && y + d < H)
                            raw[(y + d) * (W + 1) + 1 + x] = 0;
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, W >> 8, W & 255, 0, 0, H >> 8, H & 255, 8, 0, 0, 0, 0 });
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.NoCompression, true))
                z.Write(raw);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length };
            s.Write(head);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }

    // The video player's renderer: opens the player's source with libvlc as VideoPage's player does, plays it when
    // AutoPlay is set or when the player is tapped (its play / pause control), and sets State from the player's events.
    class VideoRenderer
    {
        readonly VideoPlayer _view;
        MediaPlayer _player;
        string _source;

        VideoRenderer(VideoPlayer view)
        {
            _view = view;
            view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { if (_player?.IsPlaying == true) _player.Pause(); else _player?.Play(); }) });
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(VideoPlayer.Source) || e.PropertyName == nameof(VideoPlayer.AutoPlay))
                    MainThread.Post(Load);
            };
            Load();
        }

        public static void Attach(Element e)
        {
            if (e is VideoPlayer view)
                new VideoRenderer(view);
        }

        void Load()
        {
            string source = _view.Source?.ToString();
            if (source != _source)
            {
                _player?.Stop();
                _player = null;
                _source = source;
                if (source != null)
                {
                    LibVLCSharp.Shared.Core.Initialize();
                    _player = new MediaPlayer(new Media(new LibVLC(), source, FromType.FromLocation));
                    _player.Playing += (s, e) => Set(PlayerState.Playing);
                    _player.Paused += (s, e) => Set(PlayerState.Paused);
                    _player.EndReached += (s, e) => Set(PlayerState.Completed);
                    _player.EncounteredError += (s, e) => Set(PlayerState.Error);
                }
            }
            if (_player != null && _view.AutoPlay && !_player.IsPlaying)
                _player.Play();
        }

        void Set(PlayerState state) => MainThread.Post(() => _view.State = state);
    }

    // A push notification as the platform's push handler gets it.
    static class Push
    {
        public static void Arrive(string json)
        {
            ZalveTo.Recruitment.Core.Domain.Alert alert;
            try { alert = Newtonsoft.Json.JsonConvert.DeserializeObject<ZalveTo.Recruitment.Core.Domain.Alert>(json); }
            catch (Exception e) { throw new CommandException("push <alert json>: " + e.Message); }
            if (string.IsNullOrEmpty(alert.Id))
                alert.Id = Guid.NewGuid().ToString();
            if (alert.Date == default)
                alert.Date = DateTime.Now;
            PhonePlatform.Show($"[Push notification] {alert.Title}");
            AlertsManager.Shared.AddAlert(alert);
            App.Current.PendingAlertId = alert.Id;
            App.Current.ShowPendingAlert();
        }
    }
}
