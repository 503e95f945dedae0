/*
 * Cart payment view for TNAllAccess that only turns off ShowSummaryListView and keeps the other
 * base settings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms.ShoppingCart
{
	public class PaymentTNAllAccessView : PaymentBaseView
	{
        public PaymentTNAllAccessView()
		{
            ShowSummaryListView = false;
		}
	}
}
