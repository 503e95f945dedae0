/*
 * Runs checkout as a wizard with cart, delivery, payment and PaymentTNAllAccess steps. When a view
 * model is bound, each step's view is created and placed in its wizard step, and its view model is
 * appended to the page view model's Children in the same order. Steps whose payment is not needed
 * are removed and their forms disabled. Before a step closes, the wizard asks the page, which
 * validates that step's form and marks its button with a success or error icon. Done runs
 * SaveCommand, the hardware back button is swallowed, and a non-empty result list is shown as an
 * error alert.
 */
using System.Collections.Generic;
using ZalveTo.Recruitment.Forms.ShoppingCart;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.ShoppingCart;
using Wapps.Core;
using Wapps.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ShoppingCartPage : TNContentPage
    {
        public new ShoppingCartViewModel ViewModel => (ShoppingCartViewModel)base.ViewModel;
        bool FirstLoad = true;

        public ShoppingCartPage()
        {
            InitializeComponent();

            // The wizard consults these before closing or opening a step, and the close delegate
            // can refuse.
            Wizard.ShouldCloseStepDelegate = ShouldCloseStepDelegate;
            Wizard.ShouldOpenStepDelegate = ShouldOpenStepDelegate;

            this.ToolbarItems.Add(new ToolbarItem("Done", "", () =>
            {
                ViewModel.SaveCommand.Execute(null);
            }, ToolbarItemOrder.Primary));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ViewModel != null)
            {
                var cartView = (CartView)TNViewsManager.CreateView<CartViewModel>();
                StepCart.ContentView.Content = cartView;
                ViewModel.Children.Add(cartView.ViewModel);

                var deliveryView = (DeliveryView)TNViewsManager.CreateView<DeliveryViewModel>();
                StepDelivery.ContentView.Content = deliveryView;
                ViewModel.Children.Add(deliveryView.ViewModel);

                var paymentView = (PaymentView)TNViewsManager.CreateView<PaymentViewModel>();
                StepPayment.ContentView.Content = paymentView;
                paymentView.ShowSummaryListView = false;
                ViewModel.Children.Add(paymentView.ViewModel);

                var paymentTNAA = (PaymentTNAllAccessView)TNViewsManager.CreateView<PaymentTNAllAccessViewModel>();
                StepPaymentTNAllAccess.ContentView.Content = paymentTNAA;
                ViewModel.Children.Add(paymentTNAA.ViewModel);

                //Evaluar cuales steps mostrar
                this.ViewModel_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ViewModel.ContainsTNAAProduct)));
                // Both flags are fed through the handler by hand so the steps are pruned for the
                // initial cart contents, not only on later changes.
                this.ViewModel_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ViewModel.ContainsCommonProducts)));
            }
        }

        /// <summary>
        /// Base is not called here, and only a false flag acts: it removes the step, while a later
        /// true never adds it back.
        /// </summary>
        protected override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.ContainsTNAAProduct))
            {
                if (ViewModel.ContainsTNAAProduct == false)
                {
                    //No mostrar el pago de TNaa
                    Wizard.RemoveStep(StepPaymentTNAllAccess);
                    (StepPaymentTNAllAccess.ContentView.Content as PaymentTNAllAccessView).ViewModel.Form.Enabled = false;       
                }
            }
            else if (e.PropertyName == nameof(ViewModel.ContainsCommonProducts))
            {
                if (ViewModel.ContainsCommonProducts == false)
                {
                    //No mostrar el pago de productos comunes
                    Wizard.RemoveStep(StepPayment);
                    (StepPayment.ContentView.Content as PaymentView).ViewModel.Form.Enabled = false;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (this.FirstLoad)
            {
                this.FirstLoad = false;
                // FirstLoad is cleared before scheduling, so only the first appearance opens step
                // 0, after a 100 ms delay on the main thread.
                FUtils.InvokeOnMainThreadAfterDelay(System.TimeSpan.FromMilliseconds(100), () =>
                {
                    Wizard.OpenStep(0);
                });
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page is not popped by it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        bool ShouldCloseStepDelegate(WizardView wizard, int stepIndex)
        {
            // The step's view model is taken from Children at the wizard's step index.
            var viewModel = ViewModel.Children[stepIndex] as IWizardStep;

            // A step without a form always closes and is marked successful.
            if (viewModel.Form == null)
            {
                wizard.Steps[stepIndex].Button.Icon = "ico_success";
                return true;
            }

            // The content is hidden before validation, whatever the outcome.
            wizard.Steps[stepIndex].ContentView.IsVisible = false;

            // The first close of a step validates its form and blocks the close on failure; later
            // closes still show errors and set the icon but always return true. Example: an
            // invalid delivery form gets ico_error and false the first time, then ico_error and
            // true the next time.
            if (viewModel.Form.WasValidated == false)
            {
                viewModel.Form.Validate();

                bool success = viewModel.ValidateAndShowErrors();

                wizard.Steps[stepIndex].Button.Icon = success ? "ico_success" : "ico_error";

                return success;
            }
            else
            {
                bool success = viewModel.ValidateAndShowErrors();

                wizard.Steps[stepIndex].Button.Icon = success ? "ico_success" : "ico_error";

                return true;
            }

            
        }

        bool ShouldOpenStepDelegate(WizardView wizard, int stepIndex)
        {
            // Opening is never refused, and the opened step's button shows the arrow icon.
            wizard.Steps[stepIndex].Button.Icon = "ico_arrow_top";

            return true;
        }

        /// <summary>
        /// When results has entries, only the first message is shown and base handling is skipped;
        /// an empty list goes to base.
        /// </summary>
        public override async void ResultSetted(IList<ViewModelResult> results)
        {
            //Mostrar mensaje de error
            if (results.Count > 0)
            {
                await this.DisplayAlert("Error", results[0].Message, "Ok");
                return;
            }

            base.ResultSetted(results);
        }

    }
}
