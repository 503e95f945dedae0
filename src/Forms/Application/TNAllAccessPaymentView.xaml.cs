/*
 * Payment view that turns off ShowSummaryListView and turns on ShowUseSamePaymentControl for the
 * TNAllAccess payment step.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms.Application
{
    public class TNAllAccessPaymentView : PaymentBaseView
    {
        public TNAllAccessPaymentView()
        {
            ShowSummaryListView = false;
            ShowUseSamePaymentControl = true;
        }
    }
}
