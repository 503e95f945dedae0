/*
 * Lists the alerts that push notifications brought. The alerts on the screen are marked read; a
 * campaign alert opens its campaign when tapped; Delete removes one.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertsPage : TNContentPage
    {
        /// <summary>
        /// The cast uses as, so this is null when the page's view model is of another type, and
        /// every handler below assumes an AlertsViewModel.
        /// </summary>
        public new AlertsViewModel ViewModel => base.ViewModel as AlertsViewModel;

        public AlertsPage()
        {
            InitializeComponent();
            AlertsListView.ItemTapped += AlertsListView_ItemTapped;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The alert a push notification brought is shown now.
            App.Current.PendingAlertId = string.Empty;
            // If reloading raises a change of Alerts, ViewModel_PropertyChanged below marks the
            // unread ones read.
            ViewModel.ReloadAlerts();
        }

        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            // This runs only when the whole Alerts property changes, not when items are added to
            // the existing list.
            if (e.PropertyName == nameof(AlertsViewModel.Alerts))
                MarkVisibleAlertsAsRead();
        }

        void MarkVisibleAlertsAsRead()
        {
            // For example, alerts with Read false, true and false give two Ids. An empty array
            // skips the view model call.
            var unread = ViewModel.Alerts.Where(a => !a.Read).Select(a => a.Id).ToArray();
            if (unread.Length > 0)
                ViewModel.MarkVisibleAlertsAsRead(unread);
        }

        void AlertsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection leaves no row highlighted. A tapped alert that is not a
            // campaign alert is only deselected.
            AlertsListView.SelectedItem = null;
            if (e.Item is Alert alert && alert.Type == AlertType.Campaign)
                ViewModel.GoToCampaignDetail(alert);
        }

        void BtnDelete_Clicked(object sender, EventArgs e)
        {
            // This relies on the clicked button's BindingContext being the Alert of its row.
            ViewModel.RemoveAlert((Alert)((Button)sender).BindingContext);
        }
    }
}
