/*
 * Keeps the cart screen in step with its CartViewModel. On each binding-context change the view
 * moves its PropertyChanged handler from the old view model to the new one, and gives the list
 * footer the same context. Notifications then drive the UI: CartIsEmpty hides the list, IsBusy
 * shows or hides a black-masked loading overlay, and a replaced CartItems collection gets a change
 * handler. Remove taps forward the button's CommandParameter to RemoveProductCommand.
 */
using System;
using System.Net.Http;
using System.Collections.Specialized;
using System.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using Wapps.Core;
using Acr.UserDialogs;

using ZalveTo.Recruitment;
using ZalveTo.Recruitment.ViewModels.ShoppingCart;

namespace ZalveTo.Recruitment.Forms.ShoppingCart
{
    public partial class CartView : TNContentView
    {
        /// <summary>
        /// Remembers which view model holds the handler, so it can still be detached after the
        /// binding context has moved to another one.
        /// </summary>
        CartViewModel subscribedViewModel;

        public new CartViewModel ViewModel => (CartViewModel)base.ViewModel;

        public CartView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            ((Xamarin.Forms.StackLayout)ListView.Footer).BindingContext = BindingContext;

            if (subscribedViewModel != null)
            {
                subscribedViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            subscribedViewModel = ViewModel;

            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }


        void CartItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the view model property changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.CartItems))
            {
                if (ViewModel.CartItems != null)
                {
                    // Removing before adding keeps a single subscription even if the same
                    // collection is announced more than once.
                    ViewModel.CartItems.CollectionChanged -= CartItems_CollectionChanged;
                    ViewModel.CartItems.CollectionChanged += CartItems_CollectionChanged;
                }
                return;
            }

            if (e.PropertyName == nameof(ViewModel.CartIsEmpty))
            {
                // Reads the current flag on every notification, so the list follows each
                // CartIsEmpty change.
                ListView.IsVisible = !ViewModel.CartIsEmpty;
                return;
            }

            if (e.PropertyName == nameof(ViewModel.IsBusy))
            {
                if (ViewModel.IsBusy)
                {
                    UserDialogs.Instance.ShowLoading("", Acr.UserDialogs.MaskType.Black);
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
                return;
            }
        }

        public void BtnRemoveClicked(object sender, EventArgs e)
        {
            // The tapped button's CommandParameter goes unchanged to the remove command.
            var item = (sender as Xamarin.Forms.Button).CommandParameter;
            ViewModel.RemoveProductCommand.Execute(item);
        }
    }
}
