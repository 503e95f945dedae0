// Stands in for the app's back end's data: the in-memory state, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public class ApiError : Exception
    {
        public int Status { get; }
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Attention { get; set; }
        public string FullName => FirstName + " " + LastName;
        public List<Center> Centers { get; set; } = new List<Center>();
        public List<AppSetting> Settings { get; set; }
        public List<int> Favorites { get; set; } = new List<int>();
        public List<Contact> Contacts { get; set; } = new List<Contact>();
    }

    public class Center
    {
        public string CenterId { get; set; }
        public List<Member> Members { get; set; } = new List<Member>();
    }

    public class Member
    {
        public string Name { get; set; }
        public string Leg { get; set; }
        public List<double> Points { get; set; } = new List<double>(); // weekly points, oldest first, the last is the current week
    }

    public class State
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public double TaxRate { get; set; }
        public double FinancingRateAdjust { get; set; }
    }

    public class MenuElement
    {
        public int MenuId { get; set; }
        public int ParentMenuId { get; set; }
        public string MenuItem { get; set; }
        public string MenuUrl { get; set; }
        public string MenuThumbNail { get; set; }
        public bool IsVideo { get; set; }
    }

    public class Quote
    {
        public string QuoteText { get; set; }
        public string QuoteAuthor { get; set; }
    }

    public class ContactStatus
    {
        [JsonProperty("contactStatusId")] public string Id { get; set; }
        [JsonProperty("status")] public string Name { get; set; }
    }

    public class Faq
    {
        public int FaqId { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }

    public class AppSetting
    {
        [JsonProperty("appSettingsId")] public int Id { get; set; }
        [JsonProperty("key")] public string Key { get; set; }
        [JsonProperty("value")] public string Value { get; set; }
    }

    public class FinancingPlan
    {
        public int FinancingTermID { get; set; }
        public int Months { get; set; }
        public double Rate { get; set; }
        public double DownPaymentPercent { get; set; }
        public double SetUpFee { get; set; }
    }

    public class Contact
    {
        public int ContactId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Address1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string CompanyName { get; set; }
        public string ContactStatusID { get; set; }
        public string ContactIMDNum { get; set; }
        public object ImdNum { get; set; }
        public object ThumbNail { get; set; }
        public int ContactType { get; set; }
        [JsonIgnore] public string Owner { get; set; }
    }

    public class ContactNote
    {
        public int ContactNoteId { get; set; }
        public int ContactId { get; set; }
        public string Note { get; set; }
        public DateTime DateUpdated { get; set; }
    }

    public class CampaignVideo
    {
        public int VideoId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ThumbNail { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public bool TopVideo { get; set; }
        public bool Favorite { get; set; }
        public double TimeWatched { get; set; }
        public int SortOrder { get; set; }

        public CampaignVideo Copy() => (CampaignVideo)MemberwiseClone();
    }

    // A video of the catalogue: which contact types it is offered for and the media it plays.
    public class VideoInfo : CampaignVideo
    {
        public List<int> ContactTypes { get; set; } = new List<int>();
        public string MediaId { get; set; }
        public CampaignVideo ToVideo() => new CampaignVideo { VideoId = VideoId, Title = Title, Description = Description, ThumbNail = ThumbNail, GroupId = GroupId, GroupName = GroupName, TopVideo = TopVideo, SortOrder = SortOrder };
    }

    public class Campaign
    {
        public int CampaignId { get; set; }
        public int ContactId { get; set; }
        public string CampaignName { get; set; }
        public string CampaignURL { get; set; }
        public string SponsorName { get; set; }
        public string SponsorSSNOrIDEnc { get; set; }
        public string HostName { get; set; }
        public string HostSSNOrIDEnc { get; set; }
        public string FromName { get; set; }
        public bool SponsorLR { get; set; }
        public bool SavingsGuide { get; set; }
        public List<CampaignVideo> CampaignVideos { get; set; } = new List<CampaignVideo>();
        public DateTime DateUpdated { get; set; }
    }

    public class Product
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
        public double AutoShipPrice { get; set; }
        public string ImagePath { get; set; }
        public string BigImagePath { get; set; }
        public string Sku { get; set; }
        public float Weight { get; set; }
        public float Ppv { get; set; }
        public string PDFText { get; set; }
        public string PDFURL { get; set; }
    }

    public class Category
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool HasSubCategories => SubCategories.Count > 0;
        public List<Category> SubCategories { get; set; } = new List<Category>();
        public List<Product> Products { get; set; } = new List<Product>();
    }

    public class Media
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public List<string> Qualities { get; set; } = new List<string>();
    }

    public class ShippingRule
    {
        public double Base { get; set; }
        public double PerPound { get; set; }
    }

    // The seed's data plus what the clients add; every access goes through lock(store).
    public class Store
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
        public List<User> Users { get; set; }
        public Dictionary<string, string> SiteConfigs { get; set; }
        public Dictionary<string, string> RegExps { get; set; }
        public List<State> States { get; set; }
        public List<MenuElement> Menus { get; set; }
        public List<Quote> Quotes { get; set; }
        public List<ContactStatus> ContactStatuses { get; set; }
        public List<Faq> Faqs { get; set; }
        public Dictionary<string, string> Terms { get; set; }
        public List<FinancingPlan> FinancingPlans { get; set; }
        public List<Media> Medias { get; set; }
        public List<VideoInfo> Videos { get; set; }
        public List<Contact> ImdDirectory { get; set; }
        public List<ContactNote> Notes { get; set; }
        public List<Campaign> Campaigns { get; set; }
        public List<Category> Categories { get; set; }
        public ShippingRule Shipping { get; set; }
        public List<AppSetting> DefaultSettings { get; set; }

        [JsonIgnore] public string Folder { get; private set; }
        [JsonIgnore] public List<Contact> Contacts { get; } = new List<Contact>();
        [JsonIgnore] public List<JObject> Applications { get; } = new List<JObject>();
        [JsonIgnore] public List<JObject> Orders { get; } = new List<JObject>();
        readonly Dictionary<string, Tuple<User, DateTime>> _tokens = new Dictionary<string, Tuple<User, DateTime>>();
        readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static Store Load(string path, string folder)
        {
            var s = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
            s.Folder = folder;
            foreach (var u in s.Users)
            {
                foreach (var c in u.Contacts) { c.Owner = u.Username; s.Contacts.Add(c); }
                u.Contacts = null;
            }
            foreach (var c in s.Campaigns)
                c.CampaignVideos = c.CampaignVideos.Select(v =>
                {
                    var x = s.Videos.First(i => i.VideoId == v.VideoId).ToVideo();
                    x.SortOrder = v.SortOrder;
                    x.TimeWatched = v.TimeWatched;
                    return x;
                }).ToList();
            s._ids["contact"] = s.Contacts.Select(c => c.ContactId).DefaultIfEmpty().Max();
            s._ids["note"] = s.Notes.Select(n => n.ContactNoteId).DefaultIfEmpty().Max();
            s._ids["campaign"] = s.Campaigns.Select(c => c.CampaignId).DefaultIfEmpty().Max();
            s._ids["setting"] = s.Users.SelectMany(u => u.Settings ?? new List<AppSetting>()).Select(a => a.Id).DefaultIfEmpty().Max();
            foreach (var u in s.Users.Where(u => u.Settings == null))
                u.Settings = s.DefaultSettings.Select(d => new AppSetting { Id = s.NextId("setting"), Key = d.Key, Value = d.Value }).ToList();
            return s;
        }

        public int NextId(string kind)
        {
            _ids.TryGetValue(kind, out int id);
            return _ids[kind] = id + 1;
        }

        public string NewToken(User user, int seconds)
        {
            var token = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            lock (this) _tokens[token] = Tuple.Create(user, DateTime.UtcNow.AddSeconds(seconds));
            return token;
        }

        public User UserOfToken(string token)
        {
            lock (this)
                return _tokens.TryGetValue(token, out var t) && t.Item2 > DateTime.UtcNow ? t.Item1 : null;
        }

        public User FindUser(string username) => Users.FirstOrDefault(u => Norm(u.Username) == Norm(username));

        // "111-111-11a", "11111111A" and "111-11-111A" are the same number
        public static string Norm(string number) => new string((number ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

        public Contact ContactOf(User user, int contactId) =>
            Contacts.FirstOrDefault(c => c.ContactId == contactId && c.Owner == user.Username)
            ?? throw new ApiError(404, $"No contact was found with the id {contactId}.");

        public Campaign CampaignOf(User user, int campaignId)
        {
            var c = Campaigns.FirstOrDefault(x => x.CampaignId == campaignId);
            if (c == null || Contacts.All(x => x.ContactId != c.ContactId || x.Owner != user.Username))
                throw new ApiError(404, $"No campaign was found with the id {campaignId}.");
            return c;
        }

        public State FindState(string idOrName) =>
            States.FirstOrDefault(s => string.Equals(s.Id, idOrName?.Trim(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(s.Name, idOrName?.Trim(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(s.Abbreviation, idOrName?.Trim(), StringComparison.OrdinalIgnoreCase));

        public IEnumerable<Product> AllProducts() => Categories.SelectMany(Flatten).SelectMany(c => c.Products);

        public static IEnumerable<Category> Flatten(Category c) => new[] { c }.Concat(c.SubCategories.SelectMany(Flatten));

        public double Config(string key) => double.Parse(SiteConfigs[key], System.Globalization.CultureInfo.InvariantCulture);
    }

    // Small helpers shared by the endpoint files.
    public static class H
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public static string Base(HttpContext c) => c.Request.Scheme + "://" + c.Request.Host;

        public static IResult Json(HttpContext c, object o, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(o, Settings).Replace("{server}", Base(c)), "application/json; charset=utf-8", null, status);

        public static string Enc(string s) => System.Net.WebUtility.HtmlEncode(s ?? "");

        public static User User(HttpContext c) => (User)c.Items["user"];

        public static async System.Threading.Tasks.Task<JToken> Body(HttpContext c)
        {
            string text = await new StreamReader(c.Request.Body).ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text)) throw new ApiError(400, "The request body is empty.");
            try { return JToken.ReadFrom(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None }); }
            catch (JsonException) { throw new ApiError(400, "The request body is not valid JSON."); }
        }

        public static async System.Threading.Tasks.Task<JObject> BodyObject(HttpContext c) =>
            await Body(c) as JObject ?? throw new ApiError(400, "The request body must be a JSON object.");

        // Case-insensitive lookup of a dotted path ("person.firstName"); null when missing or null.
        public static JToken Get(JToken t, string path)
        {
            foreach (var name in path.Split('.'))
                t = (t as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return t == null || t.Type == JTokenType.Null ? null : t;
        }

        public static string Str(JToken t, string path) => Get(t, path)?.ToString();

        public static double Num(JToken t, string path)
        {
            var v = Get(t, path);
            return v != null && double.TryParse(v.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;
        }

        public static bool Blank(string s) => string.IsNullOrWhiteSpace(s);

        public static string Money(double d) => "$" + d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    }
}
