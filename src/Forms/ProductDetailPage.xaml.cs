/*
 * Shows one product's details with a cart icon in the toolbar, an HTML description in a web view
 * and short pop-up messages. The page keeps one PropertyChanged subscription to the bound view
 * model at a time. A Quantity change refreshes the cart icon, and a Description change re-renders
 * the web view. The view model calls back into the page through ShowMessageDelegate to flash a
 * message. Web view navigation to a marker URL is cancelled and handed to the view model's PDF
 * command instead.
 */
using System;
using System.Linq;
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
    public partial class ProductDetailPage : TNContentPage
    {
        public static readonly BindableProperty FieldProperty = BindableProperty.Create("Field", typeof(Field), typeof(TNEntryCell), null, BindingMode.TwoWay);

        CartIconView _cartIcon;

        /// <summary>
        /// Remembers the view model this page is subscribed to, so the handler can be detached from
        /// it when the binding context changes or becomes null.
        /// </summary>
        ProductDetailViewModel _subscribedViewModel;

        public new ProductDetailViewModel ViewModel
		{
			get
			{
				return (ProductDetailViewModel)base.ViewModel;
			}
		}

        bool _firstLoad = true;

        public ProductDetailPage()
        {
            InitializeComponent();

            _cartIcon = new CartIconView();
            this.ToolbarItems.Add(new ToolbarItemExtended(_cartIcon, GoToCart));

            WebView.Navigating += WebView_Navigating;
            TabMenuPage.SetHasTabbar(this, false);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On the first appearance only, a clear loading mask stays up for 1.5 seconds and the
            // cart is refreshed again after it, on top of the immediate refresh below.
            if(_firstLoad)
            {
                UserDialogs.Instance.ShowLoading("", MaskType.Clear);
                FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromSeconds(1.5), () => {
                    UserDialogs.Instance.HideLoading();
                    RefreshCart();
                });
            }

            RefreshCart();
            _firstLoad = false;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ViewModel != null)
            {
                // Detaching from the previous view model first leaves exactly one handler
                // attached, even when the same view model is bound again.
                if (_subscribedViewModel != null)
                    _subscribedViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                _subscribedViewModel = ViewModel;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
                ViewModel.ShowMessageDelegate = ShowMessage;
            }
            else if (_subscribedViewModel != null)
            {
                _subscribedViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                _subscribedViewModel = null;
            }
        }

        void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Both sides are upper-cased, so the match ignores case, and the marker may appear
            // anywhere in the URL.
            if (e.Url.ToUpper().Contains("http://pdfUrl.com".ToUpper()))
            {
                ViewModel.OpenPDFCommand.Execute(null);
                e.Cancel = true;
            }
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Quantity":
                    RefreshCart();
                    break;
                case "Description":
                    this.WebView.Source = new HtmlWebViewSource() { Html = ViewModel.Description };
                    break;
            }
        }

        /// <summary>
        /// Index 0 is the cart item added in the constructor, so this assumes that item stays first
        /// in ToolbarItems.
        /// </summary>
        public void RefreshCart()
        {
            _cartIcon.Refresh();
            (this.ToolbarItems[0] as ToolbarItemExtended).Refresh();
        }

        /// <summary>
        /// Fades the message in over 250 ms, then after 3 seconds fades it out over 250 ms and
        /// hides it.
        /// </summary>
        async void ShowMessage(string message)
        {
            MessageContainer.IsVisible = true;
            BtnMessage.Text = $"  {message}  ";
            await MessageContainer.FadeTo(1, 250);

            FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromSeconds(3), async () =>
            {
                await MessageContainer.FadeTo(0, 250);
                MessageContainer.IsVisible = false;
            });
        }

        async void GoToCart()
        {
            var view = ViewsManager.CreateView<ShoppingCartViewModel>();
            await this.Navigation.PushAsync(view, true);
        }
    }
}
