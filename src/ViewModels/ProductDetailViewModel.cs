/*
 * Shows one product, passed in InputArgs under "Product", and lets the user change how many of it
 * are in the cart. On appearing, it copies the product's fields into bindable properties and
 * builds an HTML description that embeds the large image. If the product has PDF text, the
 * description also gets a link to FakeUrl. The add and remove commands change the cart quantity by
 * one within the range 0 to 20, re-read Quantity from CartService and report the result through
 * ShowMessageDelegate. OpenPDF navigates to the web view with the product's own PDF URL.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class ProductDetailViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Used as the href of the PDF link in the generated description; OpenPDF uses the
        /// product's PDFURL instead.
        /// </summary>
        public const string FakeUrl = "http://pdfUrl.com";

        string _name = "";
        string _bigImagePath = "";
        string _description = "";
        string _pdfText = "";
        double _price = 0;
        double _ppv = 0;
        int _quantity = 0;
        ICommand _addToCartButtonCommand;
        ICommand _removeFromCartButtonCommand;
        ICommand _openPDFCommand;
        bool _isInCart;


        #endregion

        #region Properties

        public Product Product
        {
            // Read again from InputArgs on every access. The as cast yields null if the entry is
            // not a Product.
            get { return InputArgs["Product"] as Product; }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string BigImagePath
        {
            get { return _bigImagePath; }
            set { SetProperty(ref _bigImagePath, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public double Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        public double PPV
        {
            get { return _ppv; }
            set { SetProperty(ref _ppv, value); }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value); }
        }

        public string PdfText
        {
            get { return _pdfText; }
            set { SetProperty(ref _pdfText, value); }
        }

        public ICommand AddToCartButtonCommand
        {
            get
            {
                return _addToCartButtonCommand ?? (_addToCartButtonCommand = new Command(() =>
                {
                    AddOrRemoveToCart(1);
                }));
            }
        }

        public ICommand RemoveFromCartButtonCommand
        {
            get
            {
                return _removeFromCartButtonCommand ?? (_removeFromCartButtonCommand = new Command(() =>
                {
                    AddOrRemoveToCart(-1);
                }));
            }
        }

        public ICommand OpenPDFCommand
        {
            get
            {
                return _openPDFCommand ?? (_openPDFCommand = new Command(OpenPDF));
            }
        }

        public Action<string> ShowMessageDelegate
        {
            get;
            set;
        }

        public bool IsInCart
        {
            get
            {
                return _isInCart;
            }
            set
            {
                SetProperty(ref _isInCart, value);
            }
        }

        #endregion

        #region Ctors

        public ProductDetailViewModel() { }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            BigImagePath = Product.BigImagePath;
            Name = Product.Name;
            // The description is HTML from GetHtml, not the raw product description.
            Description = GetHtml();
            // The price shown is the auto-ship price.
            Price = Product.AutoShipPrice;
            PPV = Product.Ppv;
            PdfText = Product.PDFText;
            // Quantity is read from the cart on every appearance, so it reflects changes made on
            // other screens.
            Quantity = CartService.GetQuantityOfProduct(Product);
        }

        #endregion

        #region Methods

        void AddOrRemoveToCart(int count)
        {
            // The limits are checked against the cart's current quantity. At 20, a +1 returns; at
            // 0, a -1 returns; at 3, a -1 calls AddProduct with -1 and the quantity becomes 2.
            int quantity = CartService.GetQuantityOfProduct(Product);

            if (count > 0 && quantity >= 20) // Max quantity per product is 20
                return;

            if (count < 1 && quantity == 0) // Min quantity per product is 0
                return;

            CartService.AddProduct(Product, count);
            // Quantity is re-read from the cart rather than computed locally, so it always matches
            // what CartService holds.
            Quantity = CartService.GetQuantityOfProduct(Product);
            ShowMessageDelegate?.Invoke($"You have {Quantity.ToString()} in your cart!");
        }

        void OpenPDF()
        {
            var product = Product;
            // Does nothing when the product has no PDF URL.
            if (!string.IsNullOrEmpty(product.PDFURL))
            {
                var args = new Dictionary<string, object>();
                var webItem = new WebPageItem { Url = product.PDFURL, Title = product.PDFText };
                args["WebItem"] = webItem;
                NavigateTo<WebViewViewModel>(args);
            }
        }

        string GetHtml()
        {
            // The HTML is a centered image fixed at 300px wide, followed by the product
            // description. A link paragraph is appended only when PDFText is non-empty.
            var html = $"<p align=\"center\"><img src=\"{Product.BigImagePath}\" style=\"width:300px\"></p>{Product.Description}";
            if(!string.IsNullOrEmpty(Product.PDFText))
                html += $"<p><a href=\"{FakeUrl}\">{Product.PDFText}</a></p>";
            return html;
        }

        #endregion
    }
}
