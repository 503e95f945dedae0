/*
 * Builds the list of charges for the current application and collects how they will be paid. When
 * the view appears, the application's member type decides whether a membership, an IMD or both are
 * charged. A financed membership shows as a down payment plus a credit app fee. Validation checks
 * either the card form or the bank (ACH) form, chosen by UseCreditCard. For cards, it also
 * requires the name on the card to contain the applicant's first and last names. Save copies the
 * chosen method's fields into a new PaymentMethod on the current application.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using FFImageLoading.Forms;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;

using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Application
{
    public class PaymentViewModel : PaymentBaseViewModel
    {
        #region Private Members

        #endregion

        #region Constructor
        public PaymentViewModel()
        {
            // The text is appended with +=, so it follows whatever placeholder the base class
            // already set.
            CCName.Placeholder += "Must belong to and match applicants name";
        }
        #endregion

        #region BaseViewModel

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            Core.Domain.Application app = ApplicationService.CurrentApplication;
            // Create collection from items purchased by the user
            var purchases = new ObservableCollection<PaymentItem>();

            var memberPurchased = false;
            var imdPurchased = false;
            var memberType = app.GetMemberType();
            // IMD charges only the IMD and MemeberOnly charges only the membership. Any other
            // member type charges both.
            switch (memberType)
            {
                case MemberType.IMD:
                    imdPurchased = true;
                    break;
                case MemberType.MemeberOnly:
                    memberPurchased = true;
                    break;
                default:
                    imdPurchased = true;
                    memberPurchased = true;
                    break;
            }

            if (memberPurchased)
            {
                // Pay in full gives one line at the full member price. Any other mode gives two
                // lines taken from the selected financing terms.
                if (app.PaymentMode == PaymentMode.PayInFull)
                {
                    purchases.Add(new PaymentItem
                    {
                        Item = "Membership",
                        Price = app.GetMemberPrice()
                    });
                }
                else
                {
                    purchases.Add(new PaymentItem //Membership down payment
                    {
                        Item = "Membership down payment",
                        Price = app.SelectedFinancingTerms.DownPayment
                    });
                    purchases.Add(new PaymentItem
                    {
                        Item = "Credit App Fee",
                        Price = app.SelectedFinancingTerms.SetUpFee
                    });
                }
            }

            if (imdPurchased)
            {
                purchases.Add(GetImdPaymentItem());
            }

            // The whole collection is replaced each time the view appears, so items from an
            // earlier visit are not kept.
            PaymentItems = purchases;

            var name = ApplicationService.CurrentApplication.FirstName;
            var lastName = ApplicationService.CurrentApplication.LastName;
            // The card name is prefilled only when both names are non-empty; otherwise the field
            // keeps its current value.
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(lastName))
            {
                CCName.Value = name + " " + lastName;
            }
        }

        public override bool ValidateAndShowErrors()
        {
            IsValidForm = true;

            List<ValidationResult> allFormsValidations = new List<ValidationResult>();

            if (UseCreditCard)
            {
                // The card form's results become the list, and the name check below appends to it.
                allFormsValidations = CCForm.Validate();
                var app = ApplicationService.CurrentApplication;

                // credit card name must match the app first+last name
                if (app.FirstName != null && app.LastName != null)
                {
                    // The name check runs only when both applicant names are non-null; if either
                    // is null, any card name is accepted.
                    if (string.IsNullOrEmpty(CCName.Value))
                    {
                        allFormsValidations.Add(new ErrorResult("The credit card name must match with the applicants name"));
                    }
                    else if (!CCName.Value.Contains(app.FirstName) || !CCName.Value.Contains(app.LastName))
                    {
                        allFormsValidations.Add(new ErrorResult("The credit card name must match with the applicants name"));
                    }
                }
            }
            else
            {
                allFormsValidations = ACHForm.Validate();
            }
           
            // Any error from either branch marks the form invalid and sends all results to the
            // view together.
            if (allFormsValidations.Count > 0)
            {
                SetValidationResults(allFormsValidations);
                IsValidForm = false;
            }

            return IsValidForm;
        }

        public override void Save()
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
            }

            // This runs for both branches, so a bank payment ends up with CreditCard false.
            paymentMethod.CreditCard = UseCreditCard;

            ApplicationService.CurrentApplication.PaymentMethod = paymentMethod;
        }
        /// <summary>
        /// Uses the paperless IMD price when the application's IMD flag is true, and the standard
        /// IMD price otherwise.
        /// </summary>
        private PaymentItem GetImdPaymentItem()
        {
            var price = GlobalService.SiteConfigs.IMDPrice;
            if (ApplicationService.CurrentApplication.IMD)
            {
                price = GlobalService.SiteConfigs.IMDPricePaperLess;
            }
            return new PaymentItem
            {
                Item = "IMD",
                Price = price
            };
        }
        #endregion

        #region Private Methods
        #endregion
    }
}
