/*
 * Shows a product tree whose children are fetched from the view model element by element, with a
 * cart icon in the toolbar. The tree loads on the first appearance and again on every
 * pull-to-refresh. The Refreshing handler is attached in OnAppearing and removed in
 * OnDisappearing, so it runs only while the page is shown. When the view model stops being busy,
 * the tree is revealed and its refresh indicator is stopped.
 */
using System;
using Wapps.Forms;
using Wapps.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Acr.UserDialogs;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ProductsMenuPage : TNContentPage
    {
        CartIconView _cartIcon;

        /// <summary>
        /// Evaluates to null when the binding context is not a ProductsMenuViewModel.
        /// </summary>
        public new ProductsMenuViewModel ViewModel => base.BindingContext as ProductsMenuViewModel;

        bool _firstLoad = true;

        public ProductsMenuPage()
        {
            InitializeComponent();

            _cartIcon = new CartIconView();
            this.ToolbarItems.Add(new ToolbarItemExtended(_cartIcon, GoToCart));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the removal in OnDisappearing, so repeated appearances never stack
            // duplicate handlers.
            this.TreeView.Refreshing += TreeView_Refreshing;

            if (_firstLoad)
            {
                ReloadTreeView();
            }

            RefreshCart();
            _firstLoad = false;
        }

        public void RefreshCart()
        {
            _cartIcon.Refresh();
            (this.ToolbarItems[0] as ToolbarItemExtended).Refresh();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            this.TreeView.Refreshing -= TreeView_Refreshing;
        }
        private async void ReloadTreeView()
        {
            // The tree calls this loader with an element and receives that element's children from
            // the view model.
            await this.TreeView.Load(async (element) =>
            {
                return await this.ViewModel.GetChildrenOfElement(element);
            });
        }

        void TreeView_Refreshing(object sender, EventArgs e)
         {
            ReloadTreeView();
        }

        protected override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            // Only the change to not-busy matters: it shows the tree and ends any refresh started
            // by a pull.
            if (e.PropertyName == nameof(ViewModel.IsBusy))
            {
                if (this.ViewModel.IsBusy == false)
                {
                    this.TreeView.IsVisible = true;
                    this.TreeView.IsRefreshing = false;
                }
            }
        }

        void GoToCart()
        {
            this.ViewModel.NavigateTo<ShoppingCartViewModel>();
        }
	}
}
