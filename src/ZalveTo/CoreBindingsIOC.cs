/*
 * A Ninject module that binds each core service interface to one instance, created when Load runs.
 * Every resolution of that interface through the kernel returns that same object.
 */
using Ninject.Modules;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Service;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms.Utils;
using QUABETO.Recruitment.Core.Services;

namespace ZalveTo
{
    public class CoreBindingsIOC : NinjectModule
    {
        public CoreBindingsIOC()
        {
        }

        public override void Load()
        {
            // ToConstant shares one instance per interface for the kernel's lifetime instead of
            // creating one per request.
            Bind<IPropertiesCache>().ToConstant(new PropertiesCache());
            Bind<IMenuService>().ToConstant(new MenuService());
            Bind<IQuoteService>().ToConstant(new QuoteService());
            Bind<ITermsAndConditionsService>().ToConstant(new TermsAndConditionsService());
            Bind<IContactService>().ToConstant(new ContactService());
            Bind<IContactNoteService>().ToConstant(new ContactNoteService());
            Bind<ICampaignService>().ToConstant(new CampaignService());
            Bind<IFaqService>().ToConstant(new FaqService());
            Bind<ICenterService>().ToConstant(new CenterService());
            Bind<IPointsService>().ToConstant(new PointsService());
            Bind<IContactStatusService>().ToConstant(new ContactStatusService());
            Bind<IFinancingTermsService>().ToConstant(new FinancingTermsService());
        }
    }
}
