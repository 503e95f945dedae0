/*
 * Shows the guest web page and keeps the view model busy from its appearance until the web view
 * finishes its first navigation; a return to the page, which loads nothing, leaves it idle.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public partial class VisitAsGuestPage : TNContentPage
    {
        bool _navigated;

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
            if (!_navigated)
                ViewModel.IsBusy = true;
        }

        void WebView_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            _navigated = true;
            ViewModel.IsBusy = false;
        }
    }
}
