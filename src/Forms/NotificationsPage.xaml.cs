/*
 * Edits four notification preferences, an on/off switch and a threshold slider for both email and
 * push, each kept as a keyed AppSetting object. The settings are loaded from SettingsService each
 * time the page appears, with defaults of on and 0 for any key not returned, and control handlers
 * write their changes straight into those objects. The first toolbar item saves all four, then
 * registers or unregisters push notifications for the logged-in username depending on the push
 * switch. The page leaves right after unregistering, or once PushNotificationsManager reports a
 * successful registration.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : TNContentPage
    {
        /// <summary>
        /// Keys that identify each preference in the list sent to and read from SettingsService.
        /// </summary>
        private const string EMAIL_NOTIFICATIONS_KEY = "EMAILNOTIFICATIONS";
        private const string EMAIL_NOTIFICATION_PERCENT_KEY = "EMAILNOTIFICATIONPERCENT";
        private const string PUSH_NOTIFICATIONS_KEY = "PUSHNOTIFICATIONS";
        private const string PUSH_NOTIFICATION_PERCENT_KEY = "PUSHNOTIFICATIONPERCENT";

        /// <summary>
        /// They start holding only a key; GetSettingsAsync may replace them with the loaded
        /// objects.
        /// </summary>
        private AppSetting SendEmailNotifSetting { get; set; }
        private AppSetting PercentEmailNotifSetting { get; set; }
        private AppSetting SendPushNotifSetting { get; set; }
        private AppSetting PercentPushNotifSetting { get; set; }

        public NotificationsPage()
        {
            InitializeComponent();

            LblEmailText.Text = "An email notification will be sent to the default email address for your account when the recipient of a campaign has watched the percentage of a video specified above. To update your email address please log into: www.ZalveToUSA.com";
            LblNotifText.Text = "A push notification will be sent to your phone when the recipient of a campaign has watched the percentage of a video specified above";
            // Slider labels start at 0% and are rewritten when the slider handlers run.
            LblEmailSliderValue.Text = "Notification Threshold (0% of video)";
            LblNotifSliderValue.Text = "Notification Threshold (0% of video)";

            this.SendEmailNotifSetting = new AppSetting(EMAIL_NOTIFICATIONS_KEY);
            this.PercentEmailNotifSetting = new AppSetting(EMAIL_NOTIFICATION_PERCENT_KEY);
            this.SendPushNotifSetting = new AppSetting(PUSH_NOTIFICATIONS_KEY);
            this.PercentPushNotifSetting = new AppSetting(PUSH_NOTIFICATION_PERCENT_KEY);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Attached on each appearance and detached on disappearance, so the handlers do not
            // stack up.
            this.ToolbarItems[0].Clicked += SaveButton_Clicked;
            PushNotificationsManager.Shared.RegistrationSucceeded += PusNotifications_RegistrationSucceeded;
            GetSettingsAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PushNotificationsManager.Shared.RegistrationSucceeded -= PusNotifications_RegistrationSucceeded;
            this.ToolbarItems[0].Clicked -= SaveButton_Clicked;
        }

        private void Emails_Toggled(object sender, ToggledEventArgs e)
        {
            // The switch also enables its slider; the setting stores "True" or "False", which
            // bool.Parse reads back on load.
            this.SliderEmail.IsEnabled = this.SwitchEmail.IsToggled;
            this.SendEmailNotifSetting.Value = this.SwitchEmail.IsToggled.ToString();
        }

        private void Notifications_Toggled(object sender, ToggledEventArgs e)
        {
            this.SliderPush.IsEnabled = this.SwitchNotif.IsToggled;
            this.SendPushNotifSetting.Value = this.SwitchNotif.IsToggled.ToString();
        }

        void SaveButton_Clicked(object sender, EventArgs e)
        {
            SaveSettingsAsync();
        }

        private void EmailSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The slider value is shown as a truncated whole percent, so 0.257 shows 25%, while
            // the raw 0.257 is what gets stored.
            var percent = (int)(this.SliderEmail.Value * 100);
            this.LblEmailSliderValue.Text = $"Notification Threshold ({percent.ToString()}% of video)";
            this.PercentEmailNotifSetting.Value = this.SliderEmail.Value.ToString();
        }

        private void PushNotifSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            var percent = (int)(this.SliderPush.Value * 100);
            this.LblNotifSliderValue.Text = $"Notification Threshold ({percent.ToString()}% of video)";
            this.PercentPushNotifSetting.Value = this.SliderPush.Value.ToString();
        }

        private async void SaveSettingsAsync()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(null, MaskType.Black);
                // All four settings are sent in one call; push registration changes only after
                // that call succeeds.
                await SettingsService.SaveSettings(new List<AppSetting> { this.SendEmailNotifSetting, this.PercentEmailNotifSetting, this.SendPushNotifSetting, this.PercentPushNotifSetting });
                UserDialogs.Instance.HideLoading();
                ManagePushNotifications();
            }
            catch (Exception ex)
            {
                // A failure hides the loading dialog and goes to ExceptionsManager, leaving push
                // registration as it was.
                UserDialogs.Instance.HideLoading();
                ExceptionsManager.Manage(this.ViewModel as NotificationsViewModel, ex);
            }
        }

        private async void GetSettingsAsync()
        {
            // Starts empty so a failed load falls through to the defaults below instead of leaving
            // the controls unset.
            List<AppSetting> settings = new List<AppSetting>();

            try
            {
                UserDialogs.Instance.ShowLoading(null, MaskType.Black);
                settings = await SettingsService.GetSettings();
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                ExceptionsManager.Manage(this.ViewModel as NotificationsViewModel, ex);
            }

            // A key found in the response replaces the page's object; a missing key keeps the
            // existing object and gives it a default, true for switches and "0" for thresholds.
            var setting = settings?.Find(p => p.Key == EMAIL_NOTIFICATIONS_KEY);
            if (setting != null)
            {
                this.SendEmailNotifSetting = setting;
            }
            else
            {
                this.SendEmailNotifSetting.Value = true.ToString();
            }
            this.SwitchEmail.IsToggled = bool.Parse(this.SendEmailNotifSetting.Value);

            setting = settings?.Find(p => p.Key == EMAIL_NOTIFICATION_PERCENT_KEY);
            if (setting != null)
            {
                this.PercentEmailNotifSetting = setting;
            }
            else
            {
                this.PercentEmailNotifSetting.Value = "0";
            }
            this.SliderEmail.Value = double.Parse(this.PercentEmailNotifSetting.Value);

            setting = settings?.Find(p => p.Key == PUSH_NOTIFICATIONS_KEY);
            if (setting != null)
            {
                this.SendPushNotifSetting = setting;
            }
            else
            {
                this.SendPushNotifSetting.Value = true.ToString();
            }
            this.SwitchNotif.IsToggled = bool.Parse(this.SendPushNotifSetting.Value);

            setting = settings?.Find(p => p.Key == PUSH_NOTIFICATION_PERCENT_KEY);
            if (setting != null)
            {
                this.PercentPushNotifSetting = setting;
            }
            else
            {
                this.PercentPushNotifSetting.Value = "0";
            }
            this.SliderPush.Value = double.Parse(this.PercentPushNotifSetting.Value);
        }

        /// <summary>
        /// Called after a successful save, so the push switch decides between registering and
        /// unregistering the username tag.
        /// </summary>
        private void ManagePushNotifications()
        {
            if (this.SwitchNotif.IsToggled)
                this.RegisterPushNotifications();
            else
                this.UnregisterPushNotifications();
        }

        private void RegisterPushNotifications()
        {
            PushNotificationsManager.Shared.RegisterTag(Session.Instance.User.Username);
        }

        private void UnregisterPushNotifications()
        {
            PushNotificationsManager.Shared.Unregister(Session.Instance.User.Username);
            // Unregistering leaves the page immediately, while registering waits for
            // RegistrationSucceeded before leaving.
            this.Navigation.PopAsync();
        }

        private void PusNotifications_RegistrationSucceeded()
        {
            // The pop runs on the main thread, with no added delay.
            FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.Zero, () =>
            {
                this.Navigation.PopAsync();
            });
        }
    }
}
