/*
 * Payment view for the application flow that adds nothing of its own to PaymentBaseView and keeps
 * all its inherited settings.
 */
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Application;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Application
{
    public class PaymentView : PaymentBaseView
    {
        public PaymentView()
        {
        }
    }
}
