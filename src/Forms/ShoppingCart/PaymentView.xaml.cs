/*
 * Cart payment view that differs from PaymentBaseView only by turning off ShowSummaryListView in
 * its constructor.
 */
using Ninject;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.ShoppingCart;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.ShoppingCart
{
    public class PaymentView : PaymentBaseView
    {
        public PaymentView()
        {
            this.ShowSummaryListView = false;
        }
    }
}
