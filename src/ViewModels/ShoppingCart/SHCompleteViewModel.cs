/*
 * Shows the checkout result text passed in as the "message" navigation argument; a null or empty
 * argument leaves Message unset.
 */
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.ViewModels.ShoppingCart
{
    public class SHCompleteViewModel : BaseViewModel
    {

        string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public SHCompleteViewModel() : base()
        {
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // ShoppingCartViewModel fills this argument with the checkout response.
            if (!string.IsNullOrEmpty((string)InputArgs["message"]))
            {
                Message = (string)InputArgs["message"];
            }
        }

    }
}
