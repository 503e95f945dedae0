/*
 * Holds a fixed starting address for the guest view; setting Url replaces it and notifies
 * bindings.
 */
using System;
namespace ZalveTo.Recruitment.ViewModels
{
    public class VisitAsGuestViewModel : BaseViewModel
    {
        private Uri _url = new Uri("http://www.savings-portal.example");

        public Uri Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }
    }
}
