/*
 * Asks for the number of the person whose cart will be used before opening the product menu. The
 * field is prefilled with the current cart owner and reformatted on every set. It must be a valid
 * IMD or SSN number. On success, the cart is assigned to that number and navigation moves to
 * ProductsMenuViewModel.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class ProductsLoginViewModel : BaseViewModel
    {
        #region Fields
        ICommand _loginCommand;
        string _userNumber = string.Empty;
		#endregion
        #region Ctors
        public ProductsLoginViewModel()
        { }
		#endregion

        #region Properties

        public ICommand LoginCommand => _loginCommand ?? (_loginCommand = new Command(Login));

        public string UserNumber
        {
            get
            {
                return _userNumber;
            }
            set
            {
                SetProperty(ref _userNumber, value);
                // May reassign UserNumber. This stops once formatting produces the same text.
                FormatUserNumber();
            }
        }

        #endregion

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // Shows the existing cart owner if there is one, and otherwise starts empty.
            UserNumber = string.IsNullOrEmpty(Session.Instance.Cart.Owner) ? string.Empty : Session.Instance.Cart.Owner;
        }

        #region Methods

        void Login()
        {
            var errors = Validate();
            if (errors.Count > 0)
                SetValidationResults(errors);
            else
            {
                // The owner is set before navigating, so the menu works against that person's
                // cart.
                CartService.SetForOwner(UserNumber);
                NavigateTo<ProductsMenuViewModel>();
            }
        }

        List<ValidationResult> Validate()
        {
            var errors = new List<ValidationResult>();

            // Empty input gives a "required" error. Non-empty input passes if either the IMD check
            // or the SSN check accepts it.
            if (string.IsNullOrEmpty(UserNumber))
                errors.Add(new FieldErrorResult(Localize("SSN or IMD Number"), Localize("is required")));
            else if (!User.IMDIsValid(UserNumber) && !User.SNNIsValid(UserNumber))
                errors.Add(new FieldErrorResult(Localize("Number"), Localize("is invalid")));
            return errors;
        }

        public void FormatUserNumber()
        {
            // Same 3-2-rest grouping as the main login, but spaces are stripped as well as dashes.
            // For example, "123 45 6789" becomes "123-45-6789".
            var val = UserNumber.ToUpper();
            val = val.Replace("-", "");
            val = val.Replace(" ", "");
            if (val.Length >= 4)
                val = val.Insert(3, "-");
            if (val.Length >= 7)
                val = val.Insert(6, "-");
            if (val.Length >= 12)
                val = val.Substring(0, 11);
            if (val != UserNumber)
                UserNumber = val;
        }



        #endregion
    }
}
