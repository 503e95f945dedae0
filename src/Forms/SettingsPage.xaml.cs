/*
 * Builds a fixed settings list of five rows, each carrying the Action to run when it is tapped. A
 * tap invokes the row's action and then clears the selection. Rows push the FAQs or notifications
 * page, run the change-log command, compose a feedback email, or confirm logout. Logout runs the
 * view model's command and then replaces the app's main page with a login page inside a navigation
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wapps.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.ViewModels;
using Wapps.Forms;
using Acr.UserDialogs;

namespace ZalveTo.Recruitment.Forms
{
    public partial class SettingsPage : TNContentPage
    {
        public new SettingsViewModel ViewModel => (SettingsViewModel)base.ViewModel;
       
        public SettingsPage()
        {
            InitializeComponent();
            var itemFeedback = new SettingsItem()
            {
                Text = "Email Us Your Feedback"
            };
            var itemFAQs = new SettingsItem()
            {
                Text = "FAQs"
            };
            var itemChangeLog = new SettingsItem()
            {
                Text = "Change Log"
            };

            var itemNotifications = new SettingsItem()
            {
                Text = "Notifications"
            };
            var itemLogOut = new SettingsItem()
            {
                Text = "Log Out"
            };
            itemLogOut.Action += DidPressLogout;

            itemFAQs.Action += DidPressFAQ;
            itemFeedback.Action += DidPressSendEmail;
            itemNotifications.Action += DidPressNotification;

            itemChangeLog.Action += () =>
            {
                (this.ViewModel).NavigateChangeLogCommand.Execute(null);
            };
            // The order of this list is the order in which the rows are displayed.
            var options = new List<SettingsItem>
            {
                itemFeedback,
                itemFAQs,
                itemChangeLog,
                itemNotifications,
                itemLogOut
            };

            this.SettingsListView.ItemsSource = options;
            this.SettingsListView.ItemTapped += SettingsListView_ItemTapped;
        }

        private void SettingsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((SettingsItem)e.Item).Action?.Invoke();
            // Clearing the selection stops the tapped row from staying highlighted.
            this.SettingsListView.SelectedItem = null;
        }

        private void DidPressLogout()
        {
            // Only "Yes" carries the Logout callback; "No" just dismisses the sheet.
            var dialog = new ActionSheetConfig();
            dialog.Title = "Are you sure do you want to Log Out?";
            dialog.Options.Add(new ActionSheetOption("Yes", Logout));
            dialog.Options.Add(new ActionSheetOption("No"));
            UserDialogs.Instance.ActionSheet(dialog);
        }

        private void DidPressFAQ()
        {
            var view = ViewsManager.CreateView<FAQsViewModel>();
            this.Navigation.PushAsync(view, true);
        }

        private void DidPressSendEmail()
        {
            SendEmail();
        }
        private void SendEmail()
        {
            try
            {
                string emailSubject = "QUABETO Mobile User Feedback";
                // The body starts with three blank lines so the user can type above the version
                // and device lines appended below.
                string emailBody = Environment.NewLine + Environment.NewLine + Environment.NewLine;
                emailBody += $"QUABETO Mobile version: {FUtils.GetAppVersion()}";

                emailBody += Environment.NewLine;
                emailBody += $"Sent from: {FUtils.GetDeviceAndOSInfo()}";

                IOC.Get<IGlobalHelper>().SendEmail("mobile-feedback@support.example", emailSubject, emailBody);
            }
            catch (Exception ex)
            {
                // A failure while building or sending the email is passed to ExceptionsManager
                // with the view model instead of escaping the tap handler.
                ExceptionsManager.Manage(this.ViewModel, ex);
            }
        }

        private void DidPressNotification()
        {
            var view = ViewsManager.CreateView<NotificationsViewModel>();
            this.Navigation.PushAsync(view, true);
        }

        private void Logout()
        {
            // The command runs before MainPage is replaced; the replacement discards the whole
            // navigation stack, including this page, and makes login the root.
            this.ViewModel.LogoutCommand.Execute(null);
            App.Current.MainPage = new NavigationPage(ViewsManager.CreateView<LoginViewModel>())
            {
                BarBackgroundColor = Styles.ToolbarColor
            };
        }
    }

    /// <summary>
    /// Row model for the settings list: Text is displayed, and Action is the tap callback, which is
    /// skipped when null.
    /// </summary>
    public class SettingsItem
    {
        public string Text { get; set; }
        public Action Action { get; set; }
    }
}
