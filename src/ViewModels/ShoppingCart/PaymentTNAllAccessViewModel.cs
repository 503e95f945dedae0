/*
 * Backs the payment step for the cart's TNAllAccess product and allows either a credit card or a
 * bank account (ACH). On appearing it restores an earlier card payment into the fields, lists only
 * that product, and keeps Total in step with the cart through CartChanged until the view
 * disappears. Save writes the chosen method to CartService.Current.PaymentForTNAllAccess, kept
 * apart from the payment for the other products.
 */
using ZalveTo.Recruitment.Core.Domain;
using System.Linq;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.ShoppingCart
{
    public class PaymentTNAllAccessViewModel : PaymentBaseViewModel
    {
        #region Constructors

        public PaymentTNAllAccessViewModel() : base()
        {
            AllowACHMode = true ;
        }

        #endregion

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            PaymentMethod currentPayment = CartService.Current.PaymentForTNAllAccess;

            // Only a saved card payment is restored; an ACH payment leaves the fields unchanged.
            if (currentPayment != null && currentPayment.CreditCard)
            {
                CCAccountNumber.Value = currentPayment.CCNumber; ;
                CCName.Value = currentPayment.CCName;
                // MM and yyyy give the two-digit month and four-digit year that Save joins back as
                // month/year.
                CCExpDateMonth.Value = currentPayment.CCExpDate.ToString("MM");
                CCExpDateYear.Value = currentPayment.CCExpDate.ToString("yyyy");
            }

            // Subscribed on every appearance and removed in OnViewDisappearing, so handlers don't
            // pile up across visits.
            CartService.CartChanged += CartService_CartChanged;
            var items = CartService.GetItems();
            PaymentItems = new System.Collections.ObjectModel.ObservableCollection<PaymentItem>();
            var item = items.Where(p => p.Product.Id == CartService.TNAllAccess.Id).FirstOrDefault();
            if (item != null)
            {
                // The list shows the unit AutoShipPrice; quantity is applied only in Total.
                PaymentItems.Add(new PaymentItem() { Item = item.Product.Name, Price = item.Product.AutoShipPrice });
            }
            CartService_CartChanged();
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            CartService.CartChanged -= CartService_CartChanged;
        }

        private void CartService_CartChanged()
        {
            var item = CartService.GetItems().Where(p => p.Product.Id == CartService.TNAllAccess.Id).FirstOrDefault();
            if (item != null)
            {
                // Example: AutoShipPrice 25 and Quantity 2 give Total 50. If the product is no
                // longer in the cart, Total keeps its previous value.
                Total = item.Product.AutoShipPrice * item.Quantity;
            }
        }

        #region IWizardStep

        public override void Save()
        {
            var payment = new PaymentMethod();
            if (UseCreditCard)
            {
                payment.CCNumber = CCAccountNumber.Value;
                payment.CCName = CCName.Value;
                payment.CreditCard = true;
                payment.CCType = PaymentMethod.GetCreditCardType(payment.CCNumber);
                payment.CCExpDate = VMUtils.TryParseExpirationDate(CCExpDateMonth.Value + "/" + CCExpDateYear.Value).Value;
            }
            else
            {
                payment.CreditCard = false;
                payment.CHName = ACHName.Value;
                // A missing ACH field falls back to "0", and the check image and signature are
                // empty arrays rather than null.
                payment.CHNumber = ACHAccountNumber != null ? ACHAccountNumber.Value : "0";
                payment.CHRoutingNumber = ACHRoutingNumber != null ? ACHRoutingNumber.Value : "0";
                payment.ImageOfCheck = new byte[0];
                payment.CHSignature = new byte[0];
            }

            CartService.Current.PaymentForTNAllAccess = payment;
        }


        #endregion

    }
}
