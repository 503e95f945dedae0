/*
 * Hosts the checkout wizard: it tracks whether the cart holds the TNAllAccess product and other
 * products, and its save command validates, saves and submits the child steps. Control runs
 * through the child view models as IWizardStep. All of them are validated first, then each one
 * with an enabled Form saves into CartService.Current, then CartService.CheckoutAsync submits, and
 * the response is shown on the completion page. The cart flags refresh on CartChanged only while
 * the view is showing.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using ZalveTo.Recruitment.Forms;
using System.Collections.Generic;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels.ShoppingCart;
using Acr.UserDialogs;

namespace ZalveTo.Recruitment.ViewModels
{
    public class ShoppingCartViewModel : BaseViewModel
    {
        #region Commands
        private ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new Command(SaveButtonClicked));
            }
        }
        #endregion

        #region Fields
        private IOrientationHandler _orientationHandler;
        private bool _containsTNAAProduct;
        private bool _containsCommonProducts;
        #endregion
        #region Properties
        public bool ContainsTNAAProduct
        {
            get { return _containsTNAAProduct; }
            set { SetProperty(ref _containsTNAAProduct, value); }
        }
        public bool ContainsCommonProducts
        {
            get { return _containsCommonProducts; }
            set { SetProperty(ref _containsCommonProducts, value); }
        }
        #endregion
        #region ctor
        public ShoppingCartViewModel()
        {
            // Set once here so the flags are ready before the view appears; later changes come
            // through CartChanged.
            ContainsTNAAProduct = CartService.ContainsTNAllAccessProduct();
            ContainsCommonProducts = CartService.ContainsCommonProducts();
            _orientationHandler = IOC.Get<IOrientationHandler>();
        }
        #endregion

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            CartService.CartChanged += CartService_CartChanged;
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            CartService.CartChanged -= CartService_CartChanged;
            // Orientation is restored only on Android; other platforms skip this.
            if (Device.RuntimePlatform == "Android")
            {
                _orientationHandler.RestoreOrientation();
            }
        }

        private void CartService_CartChanged()
        {
            ContainsTNAAProduct = CartService.ContainsTNAllAccessProduct();
            ContainsCommonProducts = CartService.ContainsCommonProducts();

        }

        private async void SaveButtonClicked()
        {
            try
            {
                //Validate All Forms
                bool isInvalidForm = false;
                List<ValidationResult> results = new List<ValidationResult>();
                // Every child is checked even after one fails, so all errors are collected and
                // shown together. Each child is expected to implement IWizardStep.
                foreach (var child in Children)
                {
                    IWizardStep vm = child as IWizardStep;
                    // A step with no Form adds no results here but still runs its own
                    // ValidateAndShowErrors.
                    var result = vm.Form?.Validate();
                    if (result != null && result.Count > 0)
                    {
                        results.AddRange(result);
                    }

                    if (!vm.ValidateAndShowErrors())
                    {
                        isInvalidForm = true;
                    }
                }

                // Any failing step stops the save before anything is written or submitted.
                if (isInvalidForm)
                {
                    SetValidationResults(results);
                    return;
                }

                //Save Forms
                foreach (var child in Children)
                {
                    IWizardStep vm = child as IWizardStep;
                    // Steps whose Form is disabled are skipped and save nothing in this pass.
                    if (vm.Form.Enabled)
                    {
                        vm.Save();
                    }
                }
                //Submit
                IsBusy = true;
                // IsBusy is also cleared in the catch, so a failed checkout leaves no busy
                // indicator.
                var response = await CartService.CheckoutAsync();
                IsBusy = false;
                //Navigate to Complete Page
                NavigateTo<SHCompleteViewModel>(new Dictionary<string, object>() { { "message", response } });
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }


        }

    }
}
