/*
 * Payment step for the monthly All Access charge. When the view appears, it lists one item priced
 * from the site configs. UseSamePayment decides what happens next. With Same, validation passes
 * without checks and Save writes nothing. With Different, the base form validation runs and Save
 * stores a new PaymentMethod, including check and signature images for bank payments, as the
 * application's All Access payment method.
 */
using System.Collections.ObjectModel;
using FFImageLoading.Forms;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;

namespace ZalveTo.Recruitment.ViewModels.Application
{
    public class TNAllAccessPaymentViewModel : PaymentBaseViewModel
    {
        #region Public properties
        /// <summary>
        /// Holds an int compared against UseSamePaymentState values.
        /// </summary>
        int _useSamePayment;
        public int UseSamePayment
        {
            get { return _useSamePayment; }
            set { SetProperty(ref _useSamePayment, value); }
        }
        #endregion

        #region Public Methods
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            PaymentItems = new ObservableCollection<PaymentItem>
            {
                new PaymentItem
                {
                    Item = "QUABETO All Access",
                    Price = GlobalService.SiteConfigs.TNAllAccessPricePerMonth
                }
            };
        }

        public override bool ValidateAndShowErrors()
        {
            // Reusing the earlier payment method needs no form, so every form check is skipped.
            if (_useSamePayment == (int)UseSamePaymentState.Same)
            {
                return true;
            }

            return base.ValidateAndShowErrors();
        }
        public override void Save()
        {
            // Save writes only for Different. For any value other than Same or Different,
            // validation still runs but nothing is stored.
            if (_useSamePayment == (int)UseSamePaymentState.Different)
            {
                var paymentMethod = new PaymentMethod();

                if (UseCreditCard)
                {

                    paymentMethod.CreditCard = true;
                    paymentMethod.CCType = PaymentMethod.GetCreditCardType(CCAccountNumber.Value);
                    paymentMethod.CCNumber = CCAccountNumber.Value;
                    paymentMethod.CCName = CCName.Value;
                    paymentMethod.CCExpDate = VMUtils.TryParseExpirationDate(CCExpDateMonth.Value + "/" + CCExpDateYear.Value).Value;
                }
                else
                {
                    paymentMethod.CHName = ACHName.Value;
                    paymentMethod.CHNumber = ACHAccountNumber.Value;
                    paymentMethod.CHRoutingNumber = ACHRoutingNumber.Value;
                    paymentMethod.ImageOfCheck = CheckImage;
                    // Unlike the main payment step, a bank payment here also keeps the signature
                    // image.
                    paymentMethod.CHSignature = SignatureImage;
                }

                // Runs for both branches, so a bank payment ends up with CreditCard false.
                paymentMethod.CreditCard = UseCreditCard;

                ApplicationService.CurrentApplication.TNAllAccessPaymentMethod = paymentMethod;
            }

        }
        #endregion
    }
}
