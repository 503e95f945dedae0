/*
 * Backs the card-only payment step for every cart product except TNAllAccess, since AllowACHMode
 * is false. It restores an earlier card payment on appearing, lists the other products at their
 * regular Price, and recomputes Total from the service whenever the cart changes while the view is
 * shown. Save always records a credit card payment on CartService.Current.Payment.
 */
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;

namespace ZalveTo.Recruitment.ViewModels.ShoppingCart
{
    public class PaymentViewModel : PaymentBaseViewModel
    {

        #region Constructors

        public PaymentViewModel() : base()
        {
            AllowACHMode = false;
        }

        #endregion

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // Only a card payment is restored; a payment with CreditCard false is ignored.
            if (CartService.Current.Payment != null)
            {
                PaymentMethod currentPayment = CartService.Current.Payment;
                if (currentPayment.CreditCard)
                {
                    CCAccountNumber.Value = currentPayment.CCNumber;
                    CCName.Value = currentPayment.CCName;
                    CCExpDateMonth.Value = currentPayment.CCExpDate.ToString("MM");
                    CCExpDateYear.Value = currentPayment.CCExpDate.ToString("yyyy");
                }
            }


            CartService.CartChanged += CartService_CartChanged;
            var items = CartService.GetItems();
            PaymentItems = new System.Collections.ObjectModel.ObservableCollection<PaymentItem>();
            foreach (var item in items)
            {
                // The TNAllAccess product is listed and paid for by its own payment step instead.
                if (item.Product.Id != CartService.TNAllAccess.Id)
                {
                    PaymentItems.Add(new PaymentItem() { Item = item.Product.Name, Price = item.Product.Price });
                }
            }
            // Taken from the service rather than summed from PaymentItems, and cast to double for
            // Total.
            Total = (double)CartService.GetTotalWithoutTNAllAccess();

        }
        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            CartService.CartChanged -= CartService_CartChanged;
        }

        private void CartService_CartChanged()
        {
            Total = (double)CartService.GetTotalWithoutTNAllAccess();
        }

        #region IWizardStep

        public override void Save()
        {
            var payment = new PaymentMethod();

            payment.CCNumber = CCAccountNumber.Value;
            payment.CCName = CCName.Value;
            // Set to true unconditionally, because this step has no ACH branch.
            payment.CreditCard = true;
            payment.CCType = PaymentMethod.GetCreditCardType(payment.CCNumber);
            payment.CCExpDate = VMUtils.TryParseExpirationDate(CCExpDateMonth.Value+"/"+CCExpDateYear.Value).Value;

            CartService.Current.Payment = payment;
        }


        #endregion

    }
}
