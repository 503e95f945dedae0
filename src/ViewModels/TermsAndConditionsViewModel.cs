/*
 * Loads the terms text for the current flow together with the matching acceptance sentence.
 * PaymentMode must be set before the view appears. Financing fetches financing terms for
 * ApplicationService.CurrentApplication, and any other mode fetches the general terms.
 */
using System;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;

namespace ZalveTo.Recruitment.ViewModels
{
    public class TermsAndConditionsViewModel : BaseViewModel
    {
        private readonly ITermsAndConditionsService _termsService;

        private string _acceptanceText;

        public TermsAndConditionsViewModel()
        {
            _termsService = IOC.Get<ITermsAndConditionsService>();
            Dialogs = IOC.Get<Acr.UserDialogs.IUserDialogs>();
        }

        /// <summary>
        /// Read when the view appears; changing it later has no effect until the next appearance.
        /// </summary>
        public PaymentMode PaymentMode { get; set; }

        private string _terms = "";
        public string Terms
        {
            get { return _terms; }
            set { SetProperty(ref _terms, value); }
        }

        public string AcceptanceText
        {
            get { return _acceptanceText; }
            set { SetProperty(ref _acceptanceText, value); }
        }

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            await GetTermsAndConditionsAsync();
        }

        protected async Task GetTermsAndConditionsAsync()
        {
            try
            {
                IsBusy = true;
                TermsAndConditions response;
                var application = ApplicationService.CurrentApplication;
                // The acceptance text is set before the request, so it shows even if the fetch
                // fails.
                if (PaymentMode == PaymentMode.Financing)
                {
                    AcceptanceText = "I have read, understand and agree to the Terms and Conditons set forth above";
                    response = await _termsService.GetFinancingTermsAndConditions(application);

                }
                else
                {
                    AcceptanceText = "I have read, understand and agree to the Rules and Regulations as well as the Policies and Procedures set forth above and I intend to enter into a legally binding agreement with Northwind Savings, Inc.";
                    response = await _termsService.GetTermsAndConditions();
                }
                // Terms takes response.Content, and the busy flag then stays on for another 3000
                // ms (3 seconds) before it clears.
                this.Terms = response.Content;
                await Task.Delay(3000);
                this.IsBusy = false;
            }
            catch (System.Exception ex)
            {
                // On any failure IsBusy is cleared and the error goes to ExceptionsManager; Terms
                // keeps its previous value, which is empty on first load.
                this.IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }
    }
}
