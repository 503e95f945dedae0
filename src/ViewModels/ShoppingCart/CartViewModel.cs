/*
 * Backs the cart step of the checkout wizard by copying the cart service's items into a bindable
 * list and reading PPV, subtotal and shipping-and-tax back from CartService. Every change, whether
 * appearing or removing a product, goes through the service first and then RefreshTotals. As a
 * wizard step it passes only when the cart has items, and Save stores the fetched shipping and tax
 * on CartService.Current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.ShoppingCart
{
    public class CartViewModel : BaseViewModel, IWizardStep
    {
        #region Fields

        decimal _subtotal;
        decimal _ppv;
        double _shippingAndTax;
        bool _cartIsEmpty;
        ObservableCollection<CartItem> _cartItems;

        #endregion

        #region Commands

        ICommand _removeProductCommand;
        public ICommand RemoveProductCommand
        {
            get
            {
                return _removeProductCommand ?? (_removeProductCommand = new Command<CartItem>(RemoveProduct));
            }
        }

        #endregion

        #region Properties
        public decimal Subtotal
        {
            get { return _subtotal; }
            set { SetProperty(ref _subtotal, value); }
        }

        public decimal Ppv
        {
            get { return _ppv; }
            set { SetProperty(ref _ppv, value); }
        }

        public double ShippingAndTax
        {
            get { return _shippingAndTax; }
            set { SetProperty(ref _shippingAndTax, value); }
        }

        public bool CartIsEmpty
        {
            get { return _cartIsEmpty; }
            set { SetProperty(ref _cartIsEmpty, value); }
        }

        public ObservableCollection<CartItem> CartItems
        {
            get { return _cartItems; }
            set { SetProperty(ref _cartItems, value); }
        }

        public Form Form { get; set; }
        public bool IsValidForm { get; set; }
        public bool IsStepVisible { get; set; }

        #endregion

        /// <summary>
        /// The Form stays empty, so any wizard-level Form.Validate call finds nothing here; the
        /// real check for this step is ValidateAndShowErrors.
        /// </summary>
        public CartViewModel() : base()
        {
            IsStepVisible = true;
            Form = new Form();
        }

        /// <summary>
        /// Runs in order: the local list is rebuilt from the service, totals are shown at once, and
        /// then shipping and tax are fetched, which refreshes the totals again when it returns.
        /// </summary>
        public async override void OnViewAppearing()
        {
            CartItems = new ObservableCollection<CartItem>(CartService.GetItems());
            RefreshTotals();
            await LoadShippingAndTaxAsync();
        }

        private void RefreshTotals()
        {
            Ppv = CartService.GetPpv();
            // Derived from the local collection, so it has to be refreshed after every add to or
            // remove from CartItems.
            CartIsEmpty = CartItems.Count == 0;
            Subtotal = CartService.GetTotal();
        }

        private async Task LoadShippingAndTaxAsync()
        {
            // IsBusy is cleared on both success and failure, and exceptions go to
            // ExceptionsManager instead of being rethrown, so they never escape to the async void
            // callers.
            try
            {
                IsBusy = true;
                ShippingAndTax = await CartService.GetShippingAndTaxAsync();
                RefreshTotals();
                IsBusy = false;
            }
            catch (Exception ex)
            {
                ExceptionsManager.Manage(this, ex);
                IsBusy = false;
            }
        }

        #region RemoveProduct
        /// <summary>
        /// The item leaves both the bound list and the service before shipping and tax are
        /// re-fetched, so the new figures are requested for the reduced cart.
        /// </summary>
        public async void RemoveProduct(CartItem item)
        {
            CartItems.Remove(item);
            CartService.RemoveProduct(item.Product);
            await LoadShippingAndTaxAsync();
            RefreshTotals();
        }
        #endregion

        #region IWizardStep

        public void Save()
        {
            CartService.Current.ShippingAndTax = ShippingAndTax;
        }

        public bool ValidateAndShowErrors()
        {
            // An empty cart (Count 0) fails the step; one or more items passes it.
            if (CartItems.Count == 0)
            {
                IsValidForm = false;
            }
            else { 
                IsValidForm = true; 
            }
            return IsValidForm;
        }

        #endregion
    }
}
