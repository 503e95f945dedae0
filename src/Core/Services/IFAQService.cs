/*
 * Contract for FAQ entries: LoadFaq fetches them asynchronously and FaqList exposes a list without
 * a setter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Domain = ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface IFaqService
    {
        List<Domain.Faq> FaqList { get; }
        Task<List<Domain.Faq>> LoadFaq();
    }
}
