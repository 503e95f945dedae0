/*
 * Shows a message as a modal page, raises Answered with the user's yes or no, and closes itself.
 * NavigateTo acts at most once per page. For the products menu or the shopping cart, it assigns
 * the cart to the view model's owner and sets RedirectToProductsMenu before popping the modal.
 */
using System;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Forms.ShoppingCart;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Application;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms.Application
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletePage : TNContentPage
    {
        public new CompleteViewModel ViewModel { get => (CompleteViewModel)base.ViewModel; }

        public string Message { get; set; }

        public event Action<bool> Answered;

        public CompletePage()
        {            
            InitializeComponent();


        }

        /// <summary>
        /// Set by the first NavigateTo call. The button handlers never read or set it.
        /// </summary>
        bool navigated = false;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasBackButton(this, false);
            LblMessage.Text = Message;
            IOC.Get<IGlobalHelper>().HideKeyboard();

            // The keyboard is hidden a second time, 500 ms later, on the main thread.
            FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromMilliseconds(500),() => {
                IOC.Get<IGlobalHelper>().HideKeyboard();
            });
        }

        protected override async void NavigateTo(Type toViewModel, Dictionary<string, object> args = null)
        {
            // Later calls return at once, so the cart is reassigned and the modal popped only
            // once.
            if (navigated) return;
            navigated = true;
            var userId = this.ViewModel.Owner;
            if (toViewModel == typeof(ProductsMenuViewModel))
            {
                CartService.SetForOwner(userId);

                App.Current.RedirectToProductsMenu = true;
                await this.Navigation.PopModalAsync(true);
            }
            else if (toViewModel == typeof(ShoppingCartViewModel))
            {
                CartService.SetForOwner(userId);

                App.Current.RedirectToProductsMenu = true;

                await this.Navigation.PopModalAsync(true);
            }
            else
            {
                await this.Navigation.PopModalAsync(true);
            }            
        }

        /// <summary>
        /// Answered is raised before the pop starts, and the pop is not awaited.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            this.Answered?.Invoke(false);
            this.Navigation.PopModalAsync(true);
        }

        /// <summary>
        /// Does the same as BtnClose_Clicked, but reports true.
        /// </summary>
        private void Center2500_Clicked(object sender, EventArgs e)
        {
            this.Answered?.Invoke(true);
            this.Navigation.PopModalAsync(true);
        }
    }
}
