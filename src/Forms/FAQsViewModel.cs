/*
 * Loads the frequently asked questions from the server when the page first appears, and says
 * whether there are none to show.
 */
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public class FAQsViewModel : BaseViewModel
    {
        bool _loaded;
        List<Faq> _faqList;
        bool _showEmptyMessage;

        public List<Faq> FaqList
        {
            get => _faqList;
            set => SetProperty(ref _faqList, value);
        }

        public bool ShowEmptyMessage
        {
            get => _showEmptyMessage;
            set => SetProperty(ref _showEmptyMessage, value);
        }

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (_loaded)
                return;
            _loaded = true;

            IsBusy = true;
            FaqList = await IOC.Get<IFaqService>().LoadFaq();
            ShowEmptyMessage = FaqList == null || FaqList.Count == 0;
            IsBusy = false;
        }
    }
}
