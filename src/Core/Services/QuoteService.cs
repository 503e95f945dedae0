/*
 * Loads the daily quote from the API and caches it in TodaysQuote, which starts as an empty Quote
 * rather than null.
 */
using System;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;
using QUABETO.Recruitment.Core.Helpers;

namespace ZalveTo.Recruitment.Core.Services
{
    public class QuoteService : IQuoteService
    {
        public Quote TodaysQuote { get; set; }

        public QuoteService()
        {
            TodaysQuote = new Quote();
        }

        public async Task<Quote> LoadTodaysQuote()
        {
            TodaysQuote = await LoadQuoteFromApi();
            return TodaysQuote;

        }
        /// <summary>
        /// Any exception is logged and swallowed. Both failures and null responses return the
        /// previously cached quote, so LoadTodaysQuote writes back the value it already held.
        /// </summary>
        private async Task<Quote> LoadQuoteFromApi()
        {
            try
            {
                var restApiCaller = new GetQuoteAPICall();
                var response = await restApiCaller.Execute();
                if (response != null)
                {
                    TodaysQuote = response.Content;
                    return TodaysQuote;
                }
            }
            catch (Exception e) { Logger.Error(e, "LoadQuoteFromApi", null); }
            return TodaysQuote;

        }
    }
}
