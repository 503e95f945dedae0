/*
 * Contract for the quote of the day: LoadTodaysQuote fetches it asynchronously and TodaysQuote
 * exposes it without a setter.
 */
using System.Threading.Tasks;
using Domain = ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface IQuoteService
    {
        Domain.Quote TodaysQuote { get; }
        Task<Domain.Quote> LoadTodaysQuote();
    }
}
