/*
 * Holds app-wide lookup data in static properties and fills it in one startup step. LoadEssentials
 * starts seven loads at once: some go through services resolved from IOC, and three private
 * loaders here turn server key/value lists into typed objects. SiteConfigs, RegExps, States,
 * ContactStatuses and AchTermsAndConditions stay null until their load finishes, so code that
 * reads them must run after LoadEssentials has completed. SiteConfig and RegExp have internal
 * setters, so only code in this assembly can fill them.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Domain;
using System.Linq;

namespace ZalveTo.Recruitment.Core.Services
{
    public static class GlobalService
    {
        public class SiteConfig
        {
            /// <summary>
            /// The price values are parsed from server strings with Utils.ParseToDouble in
            /// LoadSiteConfigs.
            /// </summary>
            public double IMDPricePaperLess { get; internal set; }
            public double IMDPrice { get; internal set; }
            public double PremiumPrice { get; internal set; }
            public double StandardPrice { get; internal set; }
            public double PremiumFinanced { get; internal set; }
            public double StandardFinanced { get; internal set; }
            public double TNAllAccessPricePerMonth { get; internal set; }
            public string ChangeLogUrl { get; internal set; }
            public string CampaignMessage { get; internal set; }
            public string CampaignMailMessage { get; internal set; }
            public string MinIOSVersion { get; internal set; }
            public string MinDroidVersion { get; internal set; }
            public string UpgradeVersionMessage { get; internal set; }
            /// <summary>
            /// Set after the object initializer from the TNFINANCINGENABLED flag and not parsed
            /// like the prices.
            /// </summary>
            public bool IsFinancingEnabled { get; internal set; }
        }

        public class RegExp
        {
            public string City { get; internal set; }
            public string ZipCode { get; internal set; }
            public string AccountNumber { get; internal set; }
            public string StreetAddress { get; internal set; }
            public string Name { get; internal set; }
            public string Businessname { get; internal set; }
            public string WebAddress { get; internal set; }
            public string Keywords { get; internal set; }
            public string Phone { get; internal set; }
            public string Email { get; internal set; }
            /// <summary>
            /// Spelled as it stands; LoadRegularExpressions looks it up with the key "Aplha", so
            /// renaming the property would not change the server key.
            /// </summary>
            public string Aplha { get; internal set; }
            public string AlphaNumeric { get; internal set; }
            public string Numeric { get; internal set; }
            public string IMDNumber { get; internal set; }
            public string UserName { get; internal set; }
            public string Date { get; internal set; }
            public string Hex { get; internal set; }
            public string Discount { get; internal set; }
            public string Hours { get; internal set; }
            public string PersonName { get; internal set; }
            public string Decimal2 { get; internal set; }
            public string Numeric4 { get; internal set; }
            public string Money { get; internal set; }
            public string WebAddressNoHTTP { get; internal set; }
            public string SSN { get; internal set; }
            /// <summary>
            /// Filled from the server key "IMDNumberExtended", not from a key matching this
            /// property name.
            /// </summary>
            public string IMDExtended { get; internal set; }

            /// <summary>
            /// Unlike the members above, the three card patterns are fixed in code and never loaded
            /// from the server; this one accepts a 4 followed by 12 or 15 more digits, so 13 or 16
            /// digits in all.
            /// </summary>
            public string Visa = @"^4[0-9]{12}(?:[0-9]{3})?$";
            /// <summary>
            /// Matches 16 digits starting with 51 through 55: a 5, a digit from 1 to 5, then 14
            /// more.
            /// </summary>
            public string MasterCard = @"^5[1-5][0-9]{14}$";
            /// <summary>
            /// Matches 16 digits starting with 6011 or 65: a 6, then 011 or 5 plus two digits (four
            /// digits so far), then 12 more.
            /// </summary>
            public string Discover = @"^6(?:011|5[0-9]{2})[0-9]{12}$";

        }

        public static SiteConfig SiteConfigs { get; set; }

        public static RegExp RegExps { get; set; }

        // States Lookup List
        public static List<State> States { get; set; }
        /// <summary>
        /// Copied from the contact status service after LoadEssentials has awaited all loads.
        /// </summary>
        public static List<ContactStatus> ContactStatuses { get; set; }
        public static TermsAndConditions AchTermsAndConditions { get; set; }

        /// <summary>
        /// Loads App Essentials (Site Config, RegExp, Menu Tree, Quote of Day, States)
        /// </summary>
        /// <returns></returns>
        public static async Task LoadEssentials()
        {
            // These are the same service instances whose ContactStatuses and AchTermsAndConditions
            // are read back after the wait.
            IMenuService menuService = IOC.Get<IMenuService>();
            IQuoteService quoteService = IOC.Get<IQuoteService>();
            IContactStatusService contactStatusService = IOC.Get<IContactStatusService>();
            ITermsAndConditionsService termsService = IOC.Get<ITermsAndConditionsService>();

            // All seven tasks are started before any is awaited, so the requests run at the same
            // time rather than one after another.
            Task menuTask = menuService.LoadMenuTree();
            Task<Quote> quoteTask = quoteService.LoadTodaysQuote();
            Task<List<ContactStatus>> contactStatusesTask = contactStatusService.GetContactStatuses();
            Task loadSiteConfigsTask = GlobalService.LoadSiteConfigs();
            Task loadRegularExpressionsTask = GlobalService.LoadRegularExpressions();
            Task statesTask = GlobalService.LoadStatesAsync();
            Task<TermsAndConditions> termsTask = termsService.GetAchTermsAndConditionsAsync();

            
            // Task.WhenAll completes only when every task has; if any one fails, the await throws
            // and the two assignments below are skipped. The order of the array does not matter.
            await Task.WhenAll(new Task[] { menuTask, quoteTask, loadSiteConfigsTask, loadRegularExpressionsTask, statesTask, contactStatusesTask, termsTask  });

            // GetContactStatuses sets this service property before its task completes, so it holds
            // the same list that task returned.
            ContactStatuses = contactStatusService.ContactStatuses;
            AchTermsAndConditions = termsService.AchTermsAndConditions;
        }
        /// <summary>
        /// Loads States
        /// </summary>
        /// <returns></returns>
        private async static Task LoadStatesAsync()
        {
            GetStatesAPICall call = new GetStatesAPICall();
            // Overwrites States with whatever the call returns.
            States = await call.Execute();
        }

        private async static Task LoadSiteConfigs()
        {
            GetSiteConfigsAPICall call = new GetSiteConfigsAPICall();
            // Each setting arrives as a key/value pair, and each lookup below takes the first pair
            // whose key matches exactly and case-sensitively, so any duplicates after it are
            // ignored.
            List<GetSiteConfigsAPICall.SiteConfig> resultSet = await call.Execute();

            // Every key read here must be present: FirstOrDefault returns null for a missing key,
            // and reading .value then throws NullReferenceException, which fails this task and
            // with it LoadEssentials.
            var siteConfig = new SiteConfig
            {
                IMDPrice = Utils.ParseToDouble(resultSet.FirstOrDefault(p => p.key == "IMDPRICE").value),
                PremiumPrice = Utils.ParseToDouble(resultSet.FirstOrDefault(p => p.key == "PREMIUMPRICE").value),
                StandardPrice = Utils.ParseToDouble(resultSet.FirstOrDefault(p => p.key == "STANDARDPRICE").value),
                PremiumFinanced = Utils.ParseToDouble(resultSet.FirstOrDefault(p => p.key == "PREMIUMFINANCED").value),
                StandardFinanced = Utils.ParseToDouble(resultSet.FirstOrDefault(p => p.key == "STANDARDFINANCED").value),
                TNAllAccessPricePerMonth = Utils.ParseToDouble(resultSet.FirstOrDefault(p => p.key == "TNALLACCESSPRICEPERMONTH").value),
                ChangeLogUrl = resultSet.FirstOrDefault(p => p.key == "TNCHANGELOGURL").value,
                CampaignMessage = resultSet.FirstOrDefault(p => p.key == "CAMPAIGNMESSAGE").value,
                CampaignMailMessage = resultSet.FirstOrDefault(p => p.key == "CAMPAIGNMESSAGEEMAIL").value,
                MinIOSVersion = resultSet.FirstOrDefault(p => p.key == "MINIOSVERSION").value,
                MinDroidVersion = resultSet.FirstOrDefault(p => p.key == "MINDROIDVERSION").value,
                UpgradeVersionMessage = resultSet.FirstOrDefault(p => p.key == "UPGRADEVERSIONMESSAGE").value,
                IMDPricePaperLess = Utils.ParseToDouble(resultSet.FirstOrDefault(p => p.key == "IMDPRICEPAPERLESS").value)
            };

            var financeFlag = resultSet.FirstOrDefault(p => p.key == "TNFINANCINGENABLED").value;

            // Because of ToLower, "True" and "TRUE" both become true, and any other text, such as
            // "1" or "yes", becomes false.
            siteConfig.IsFinancingEnabled = financeFlag.ToLower() == "true";
            // Assigned only after every field has been set, so readers never see SiteConfigs
            // partly filled.
            SiteConfigs = siteConfig;
        }
        private async static Task LoadRegularExpressions()
        {
            GetRegExpAPICall call = new GetRegExpAPICall();
            // Uses the same key/value shape as the site settings, with the same exact,
            // case-sensitive key matching.
            List<GetRegExpAPICall.RegExp> result = await call.Execute();

            // Each pattern is the value of the first entry whose Key matches. A missing key makes
            // FirstOrDefault return null and the .Value access throw, so the server must supply
            // all 26 keys read here.
            GlobalService.RegExps = new RegExp
            {
                City = result.Where(p => p.Key == "City").FirstOrDefault().Value,
                ZipCode = result.Where(p => p.Key == "ZipCode").FirstOrDefault().Value,
                AccountNumber = result.Where(p => p.Key == "AccountNumber").FirstOrDefault().Value,
                StreetAddress = result.Where(p => p.Key == "StreetAddress").FirstOrDefault().Value,
                Name = result.Where(p => p.Key == "Name").FirstOrDefault().Value,
                Businessname = result.Where(p => p.Key == "Businessname").FirstOrDefault().Value,
                WebAddress = result.Where(p => p.Key == "WebAddress").FirstOrDefault().Value,
                Keywords = result.Where(p => p.Key == "Keywords").FirstOrDefault().Value,
                Phone = result.Where(p => p.Key == "Phone").FirstOrDefault().Value,
                Email = result.Where(p => p.Key == "Email").FirstOrDefault().Value,
                Aplha = result.Where(p => p.Key == "Aplha").FirstOrDefault().Value,
                AlphaNumeric = result.Where(p => p.Key == "AlphaNumeric").FirstOrDefault().Value,
                Numeric = result.Where(p => p.Key == "Numeric").FirstOrDefault().Value,
                IMDNumber = result.Where(p => p.Key == "IMDNumber").FirstOrDefault().Value,
                UserName = result.Where(p => p.Key == "UserName").FirstOrDefault().Value,
                Date = result.Where(p => p.Key == "Date").FirstOrDefault().Value,
                Hex = result.Where(p => p.Key == "Hex").FirstOrDefault().Value,
                Discount = result.Where(p => p.Key == "Discount").FirstOrDefault().Value,
                Hours = result.Where(p => p.Key == "Hours").FirstOrDefault().Value,
                PersonName = result.Where(p => p.Key == "PersonName").FirstOrDefault().Value,
                Decimal2 = result.Where(p => p.Key == "Decimal2").FirstOrDefault().Value,
                Numeric4 = result.Where(p => p.Key == "Numeric4").FirstOrDefault().Value,
                Money = result.Where(p => p.Key == "Money").FirstOrDefault().Value,
                IMDExtended = result.Where(p => p.Key == "IMDNumberExtended").FirstOrDefault().Value,
                WebAddressNoHTTP = result.Where(p => p.Key == "WebAddressNoHTTP").FirstOrDefault().Value,
                SSN = result.Where(p => p.Key == "SSN").FirstOrDefault().Value,
            };

        }

    }
}
