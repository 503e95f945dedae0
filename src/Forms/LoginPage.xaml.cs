/*
 * Login screen that chains the two entry fields into the login command, shows an expiry notice
 * when flagged, turns certain error messages into an alert with a contact link, and swaps the main
 * page once login succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Wapps.Core;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : TNContentPage
    {
        public LoginViewModel ViewModel => this.BindingContext as LoginViewModel;

        public bool Expired { get; set; }

        public LoginPage()
        {
            InitializeComponent();
            UseLoadingDialog = false;
            NavigationPage.SetHasNavigationBar(this, false);

            // A keyboard with no flags, so the IMD number field gets no auto-capitalisation,
            // spellcheck or suggestions.
            this.TxtImdNumber.Keyboard = Keyboard.Create(KeyboardFlags.None);
            this.TxtImdNumber.Completed += TxtImdNumber_Completed;
            this.TxtPassword.Completed += TxtPassword_Completed;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.ViewModel.DidLoggedIn += ViewModel_DidLoggedIn;
            // The notice shows on every appearance while Expired stays true.
            if (Expired)
                DisplayAlert("", "Your session has expired. Please login again.", "Ok");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.ViewModel.DidLoggedIn -= ViewModel_DidLoggedIn;
        }

        void TxtPassword_Completed(object sender, EventArgs e)
        {
            this.ViewModel.LoginCommand.Execute(null);
        }

        void TxtImdNumber_Completed(object sender, EventArgs e)
        {
            this.TxtPassword.Focus();
        }


        public async override void ResultSetted(IList<ViewModelResult> results)
        {
            var res = results.FirstOrDefault();

            // Only messages containing "attention" in any case get this alert; text before the
            // first '<' is shown, and the link opens only if the user picks "Contact us now".
            if (res != null && res.Message.ToLower().Contains("attention"))
            {
                var tagIndex = res.Message.IndexOf("<");
                var messages = tagIndex >= 0 ? res.Message.Substring(0, tagIndex) : res.Message;
                var confirmAction = await DisplayAlert("Error", messages, "Contact us now", "Ok");
                var hrefIndex = res.Message.IndexOf("href=");
                if (confirmAction && hrefIndex >= 0)
                {
                    // Skips the six characters of href=" and cuts at the next quote, e.g.
                    // href="abc" yields abc.
                    var url = res.Message.Substring(hrefIndex + 6);
                    var quoteIndex = url.IndexOf("\"");
                    if (quoteIndex >= 0)
                        url = url.Substring(0, quoteIndex);

                    Device.OpenUri(new Uri(url));
                }
            }

            base.ResultSetted(results);
        }

        private void ViewModel_DidLoggedIn()
        {
            // MainPage is replaced a second later on the main thread, which discards the login
            // navigation stack.
            FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromSeconds(1), () =>
            {
                App.Current.MainPage = new TabMenuPage();
            });
        }
    }
}
