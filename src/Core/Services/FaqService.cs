/*
 * Loads the FAQ list and caches it in FaqList but never throws: any exception is logged through
 * Logger.Error and the method returns null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using QUABETO.Recruitment.Core.Helpers;

namespace ZalveTo.Recruitment.Core.Services
{
    public class FaqService : IFaqService
    {
        public List<Faq> FaqList { get; set; }

        public async Task<List<Faq>> LoadFaq()
        {
            try
            {
                var call = new GetFaqsAPICall();
                var response = await call.Execute();

                if (response != null)
                {
                    FaqList = response.Content;
                    return FaqList;
                }
            }
            catch (System.Exception e)
            {
                Logger.Error(e, "LoadFaq", null);
            }
            // Reached when the response is null or an exception was caught; FaqList keeps its old
            // value in both cases.
            return null;
        }
    }
}
