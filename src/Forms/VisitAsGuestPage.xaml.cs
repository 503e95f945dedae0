/*
 * Shows the guest web page and keeps the view model busy from each appearance until the web view
 * finishes a navigation.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public partial class VisitAsGuestPage : TNContentPage
    {
        public VisitAsGuestPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            // Attached once here, so the handler stays on for as long as the page exists.
            WebView.Navigated += WebView_Navigated;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.IsBusy = true;
        }

        void WebView_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            ViewModel.IsBusy = false;
        }
    }
}
