/*
 * A view model that lists alerts held by the shared AlertsManager. Each change (deletion, reading,
 * a new arrival or a reload) rebuilds Alerts from GetAlerts instead of editing the collection, so
 * bound views receive a whole new collection through SetProperty. The AlertArrived subscription
 * lives only between appearing and disappearing. GoToCampaignDetail loads the campaign and contact
 * an alert refers to, then navigates to their detail page.
 */
using System.Collections.ObjectModel;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels.Crm;
using Xamarin.Forms;
using System.Collections.Generic;

namespace ZalveTo.Recruitment.ViewModels
{
    public class AlertsViewModel : BaseViewModel
    {
        ObservableCollection<Alert> _alerts;
        /// <summary>
        /// Set on each appearance to "Version " followed by the app version text.
        /// </summary>
        string _version;
        
        public AlertsViewModel()
        {
            Alerts = new ObservableCollection<Alert>(AlertsManager.Shared.GetAlerts());
        }

        public ObservableCollection<Alert> Alerts
        {
            get => _alerts;
            set => SetProperty(ref _alerts, value);
        }


        public string Version                                                              
        {                                                                           
            get => _version;
            set => SetProperty(ref _version, value);
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // Paired with the removal in OnViewDisappearing; two appearances without a
            // disappearance would attach the handler twice.
            AlertsManager.Shared.AlertArrived += Shared_AlertArrived;

            Version = "Version " + Forms.FUtils.GetAppVersion();
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            AlertsManager.Shared.AlertArrived -= Shared_AlertArrived;
        }

        public void RemoveAlert(Alert alert)
        {
			AlertsManager.Shared.DeleteAlert(alert);

            // A fresh collection replaces the old one, so the list shows the manager's state after
            // the deletion.
            Alerts = new ObservableCollection<Alert>(AlertsManager.Shared.GetAlerts());  
        }

        public void ReloadAlerts()
        {
            Alerts = new ObservableCollection<Alert>(AlertsManager.Shared.GetAlerts());  
        }

        /// <summary>
        /// Each id is marked read one at a time, then the list is rebuilt once; an empty array only
        /// rebuilds.
        /// </summary>
        public void MarkVisibleAlertsAsRead(string[] alertIds)
        {
            foreach (var alertId in alertIds)
            {
                AlertsManager.Shared.ReadAlert(alertId); 
            }

            Alerts = new ObservableCollection<Alert>(AlertsManager.Shared.GetAlerts());
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. Any exception raised inside the try,
        /// such as a null contact list reaching Find, clears IsBusy and is passed to
        /// ExceptionsManager.
        /// </summary>
        public async void GoToCampaignDetail(Alert alert)
        {
            try
            {
                var contactService = IOC.Get<IContactService>();

                IsBusy = true;

                var campaigns = await IOC.Get<ICampaignService>().GetCampaignsForContact(alert.ContactId);

                List<Contact> contacts;

                // Cached contacts of the alert's type are used first; the service is asked only
                // when the cache is null or empty.
                if (alert.ContactType == ContactType.Imd)
                {
                    contacts = contactService.GetCachedImdContacts();
                    if (contacts == null || contacts.Count == 0)
                        contacts = await contactService.GetImdContacts();
                }
                else
                {
                    contacts = contactService.GetCachedProspectContacts();
                    if (contacts == null || contacts.Count == 0)
                        contacts = await contactService.GetProspectContacts();
                }

                IsBusy = false;

                // Find returns null when nothing matches, so the detail page can receive a null
                // Contact or Campaign.
                Contact alertContact = contacts.Find(p => p.ContactId == alert.ContactId);
                Campaign campaign = campaigns.Find(p => p.CampaignId == alert.CampaignId);

                NavigateTo<CampaignDetailsViewModel>(new Dictionary<string, object>
                {
                    { "Campaign", campaign },
                    { "ContactType", alert.ContactType },
                    { "Contact", alertContact },
                });
            }
			catch (System.Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }

        /// <summary>
        /// The arriving alert itself is ignored; the whole list is reloaded from the manager.
        /// </summary>
        void Shared_AlertArrived(Alert alert)                                                           
        {
            Alerts = new ObservableCollection<Alert>(AlertsManager.Shared.GetAlerts());
        }
    }
}
