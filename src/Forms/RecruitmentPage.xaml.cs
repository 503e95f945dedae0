/*
 * Lists the recruitment menu rows and navigates from them. Each appearance binds the rows to the
 * list with a video cell template and subscribes to taps, and each disappearance unsubscribes.
 */
using System.Runtime.CompilerServices;
using Wapps.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public partial class RecruitmentPage : TNContentPage
    {
        /// <summary>
        /// Casts the base view model, so it throws InvalidCastException if the page holds a
        /// different view model type.
        /// </summary>
        public new RecruitmentViewModel ViewModel => (RecruitmentViewModel)base.ViewModel;

		public RecruitmentPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var template = new DataTemplate(typeof(CollapsingVideoCell));

            ListView.ItemTemplate = template;
            ListView.ItemsSource = ViewModel.MenuRows;

            // This is paired with the removal in OnDisappearing so that repeated appearances do
            // not stack tap handlers.
            ListView.ItemTapped += ItemTappedAction;
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ListView.ItemTapped -= ItemTappedAction;
        }

        void ItemTappedAction(object sender, ItemTappedEventArgs itea)
        {
            if (!(itea.Item is VideoMenuItem viewModel))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(viewModel.VideoSource))
            {
                return;
            }

            ViewModel.GoToRecruitmentPage(viewModel.MenuItem);
            // Clears the selection so the tapped row does not stay highlighted.
            ListView.SelectedItem = null;
        }
    }
}
