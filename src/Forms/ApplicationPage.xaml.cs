using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Forms.Application;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Application;
using QUABETO.Recruitment.Core.Pages.Application;
using QUABETO.Recruitment.Core.ViewModels.Application;
using Wapps.Core;
using Wapps.Forms;
using Wapps.Forms.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ApplicationPage : TNContentPage
    {
        #region Overrided Fields

        public new ZalveTo.Recruitment.ViewModels.ApplicationViewModel ViewModel
        {
            get { return (ZalveTo.Recruitment.ViewModels.ApplicationViewModel) base.ViewModel; }
        }

        #endregion

        #region Fields

        private bool _firstLoad = true;
        private WizardStep _wizardStep;

        #endregion

        #region Constructors

        public ApplicationPage()
        {
            InitializeComponent();
            Wizard.ShouldCloseStepDelegate = ShouldCloseStepDelegate;
            Wizard.ShouldOpenStepDelegate = ShouldOpenStepDelegate;

            if (Consts.AutoFill)
            {
                ToolbarItems.Add(new ToolbarItem("Test", "", FillFields, ToolbarItemOrder.Secondary));
            }

            ToolbarItems.Add(new ToolbarItem("Done", "", () => { ViewModel.SaveCommand.Execute(null); }, ToolbarItemOrder.Secondary));

            SetTNAllAccessVisible(false);
        }

        #endregion

        #region Private and protected methods

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var personalView = TNViewsManager.CreateView<ViewModels.Application.PersonalViewModel>() as Application.PersonalView;
            StepPersonal.ContentView.Content = personalView;
            ViewModel.Children.Add(personalView.ViewModel);

            var planView = TNViewsManager.CreateView<PlanViewModel>() as PlanView;
            StepPlan.ContentView.Content = planView;
            ViewModel.Children.Add(planView.ViewModel);

            var finTermsView = TNViewsManager.CreateView<QUABETO.Recruitment.Core.ViewModels.Application.FinancingTermsViewModel>() as QUABETO.Recruitment.Core.Pages.Application.FinancingTermsView;
            StepFinancingTerms.ContentView.Content = finTermsView;
            ViewModel.Children.Add(finTermsView.ViewModel);

            var finView = TNViewsManager.CreateView<QUABETO.Recruitment.Core.ViewModels.Application.FinancingApplicationViewModel>() as QUABETO.Recruitment.Core.Pages.Application.FinancingApplicationView;
            StepFinancingApplication.ContentView.Content = finView;
            ViewModel.Children.Add(finView.ViewModel);

            var uplineView = TNViewsManager.CreateView<UplineViewModel>() as UplineView;
            StepUpline.ContentView.Content = uplineView;
            ViewModel.Children.Add(uplineView.ViewModel);

            var paymentView = TNViewsManager.CreateView<PaymentViewModel>() as PaymentView;
            StepPayment.ContentView.Content = paymentView;
            ViewModel.Children.Add(paymentView.ViewModel);

            var tnAllAccessPayment = TNViewsManager.CreateView<TNAllAccessPaymentViewModel>() as TNAllAccessPaymentView;
            tnAllAccessPayment.ShowSummaryListView = false;
            StepTNAllAccess.ContentView.Content = tnAllAccessPayment;
            ViewModel.Children.Add(tnAllAccessPayment.ViewModel);

            SetFinancingOptionsVisible(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.Finished += ViewModel_Finished;

            if (_firstLoad)
            {
                _firstLoad = false;

                FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromMilliseconds(100), delegate
                {
                    Wizard.OpenStep(0, true);
                });
            }

            if (App.Current.RedirectToProductsMenu)
            {
                App.Current.RedirectToProductsMenu = false;
                UserDialogs.Instance.HideLoading();
                (App.Current.MainPage as TabMenuPage).SwitchToProductsMenu();
            }
            else if (App.Current.RedirectToShoppingCart)
            {
                App.Current.RedirectToShoppingCart = false;
                UserDialogs.Instance.HideLoading();
                (App.Current.MainPage as TabMenuPage).SwitchToCart();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.Finished -= ViewModel_Finished;
        }

        public void SetFinancingOptionsVisible(bool isVisible)
        {
            Wizard.SetStepVisible(StepFinancingTerms, isVisible);
            Wizard.SetStepVisible(StepFinancingApplication, isVisible);

            if (_wizardStep != null)
            {
                Wizard.RefreshSteps(_wizardStep, false);
            }
        }

        public void SetTNAllAccessVisible(bool visible)
        {
            if (visible)
            {
                Wizard.SetStepVisible(StepTNAllAccess, visible);
                StepTNAllAccess.Button.HeightRequest = 0;
            }
            else
            {
                Wizard.SetStepVisible(StepTNAllAccess, visible);
                (StepTNAllAccess.ContentView.Content as ZalveTo.Recruitment.Forms.Application.TNAllAccessPaymentView)?.Reset();
            }
        }

        /// <summary>
        /// Retrieves the value of IsClosing
        /// </summary>
        public bool IsClosing { get; set; }

        /// <summary>
        /// Handler for closing a certain step of the form.
        /// Validates the step before closing it or not.
        /// </summary>
        /// <param name="wizard"></param>
        /// <param name="stepIndex">step index to be closed</param>
        /// <returns>whether or not the step can be closed</returns>
        private bool ShouldCloseStepDelegate(WizardView wizard, int stepIndex)
        {
            var step = ViewModel.Children[stepIndex] as IWizardStep;

            IsClosing = true;

            bool wasValidated = false;

            if (step.Form != null)
            {
                wasValidated = step.Form.WasValidated;

                if (wasValidated)
                {
                    step.Form.Validate();
                }
            }

            bool canClose = step.ValidateAndShowErrors();

            if (canClose)
            {
                ViewModel.SaveStep(stepIndex);
            }

            wizard.Steps[stepIndex].Button.Icon = canClose ? "ico_success" : "ico_error";

            IOC.Get<IGlobalHelper>().HideKeyboard();

            IsClosing = false;

            var shouldClose = wasValidated || canClose;

            if (shouldClose)
            {
                (step as BaseViewModel).OnViewDisappearing();
            }

            return shouldClose;
        }

        /// <summary>
        /// Handler for opening a certain step of the form.
        /// </summary>
        /// <param name="wizard"></param>
        /// <param name="nextStepIndex">index of the step that is about to be opened</param>
        /// <returns>whether or not the step can be opened</returns>
        private bool ShouldOpenStepDelegate(WizardView wizard, int nextStepIndex)
        {
            // Validate previous step
            if (nextStepIndex > 0)
            {
                if (GetPreviousStep(nextStepIndex)?.IsValidForm != true)
                {
                    return false;
                }
            }

            var currentApplication = Core.ApplicationService.CurrentApplication;

            wizard.Steps[nextStepIndex].Button.Icon = "ico_arrow_top";

            var step = ViewModel.Children[nextStepIndex] as IWizardStep;

            // If changing to payment step, show the terms & conditions
            // when they have not been accepted yet
            if (step is PaymentViewModel)
            {
                var isTermsAccepted = false;
                bool? isFinancingTermsAcceptted = null;

                switch (currentApplication.GetMemberType())
                {
                    case MemberType.IMD:
                        isTermsAccepted = ViewModel.AcceptedTCIMD;
                        break;
                    case MemberType.MemeberOnly:
                        isTermsAccepted = ViewModel.AcceptedTCMemberOnly;
                        break;
                    default:
                        isTermsAccepted = ViewModel.AcceptedTCBoth;
                        break;
                }

                if (currentApplication.PaymentMode == PaymentMode.Financing)
                {
                    isFinancingTermsAcceptted = ViewModel.AcceptedFinancingTC;
                }

                if (!isTermsAccepted)
                {
                    ShowTermsAndConditionsPage((result) =>
                    {
                        if (result)
                        {
                            isTermsAccepted = true;
                        }
                        else
                        {
                            wizard.CloseStep(false);
                            return;
                        }

                        if (isFinancingTermsAcceptted == false)
                        {
                            ShowFinancingTermsAndConditionsPage((finResult) =>
                            {
                                if (finResult)
                                {
                                    ViewModel.AcceptedFinancingTC = true;
                                    wizard.OpenStep(5, false);
                                }
                                else
                                {
                                    wizard.CloseStep(false);
                                }
                            });
                        }
                        else
                        {
                            wizard.OpenStep(5, false);
                        }
                    });
                }

                (step as PaymentBaseViewModel).IsAchTermsAccepted = Core.ApplicationService.CurrentApplication.IsAchTermsAccepted;
                (wizard.Steps[nextStepIndex].ContentView.Content as PaymentBaseView).ResetAch();
            }

            if (step is FinancingTermsViewModel)
            {
                Task.Run(async () => { await (step as FinancingTermsViewModel).GetFinancingTerms(); });
            }

            (step as BaseViewModel).OnViewAppearing();

            _wizardStep = wizard.Steps[nextStepIndex];

            return true;
        }

        protected IWizardStep GetPreviousStep(int currentStepIndex)
        {
            int stepIndex = currentStepIndex;

            IWizardStep previousStep = null;

            while (previousStep == null)
            {
                stepIndex--;

                if (stepIndex < 0)
                {
                    return null;
                }

                var wizardStep = ViewModel.Children[stepIndex] as IWizardStep;

                if (wizardStep.IsStepVisible)
                {
                    previousStep = wizardStep;
                }
            }

            return previousStep;
        }

        private void ShowTermsAndConditionsPage(Action<bool> finished)
        {
            var tcPage = ViewsManager.CreateView<ZalveTo.Recruitment.ViewModels.TermsAndConditionsViewModel>() as TermsAndConditionsPage;
            tcPage.ViewModel.PaymentMode = PaymentMode.PayInFull;
            var tcNavigationPage = new NavigationPage(tcPage);
            tcNavigationPage.BarBackgroundColor = Styles.ToolbarColor;
            Navigation.PushModalAsync(tcNavigationPage);
            tcPage.Finished += finished;
        }

        private void ShowFinancingTermsAndConditionsPage(Action<bool> finished)
        {
            var tcPage = ViewsManager.CreateView<ZalveTo.Recruitment.ViewModels.TermsAndConditionsViewModel>() as TermsAndConditionsPage;
            tcPage.ViewModel.PaymentMode = PaymentMode.Financing;
            var tcNavigationPage = new NavigationPage(tcPage);
            tcNavigationPage.BarBackgroundColor = Styles.ToolbarColor;
            Navigation.PushModalAsync(tcNavigationPage);
            tcPage.Finished += finished;
        }

        private void SignaturePage_SavedSignature(object sender, byte[] e)
        {
            ViewModel.SignatureImage = e;
            ViewModel.SaveCommand.Execute(null);
        }

        private async void ViewModel_Finished(string message, string ssn, PaymentMethod paymentMethod)
        {
            UserDialogs.Instance.ShowLoading();
            var view = ViewsManager.CreateView<CompleteViewModel>() as CompletePage;
            view.Message = message;
            view.ViewModel.Owner = ssn;
            view.ViewModel.PaymentMethod = paymentMethod;
            view.Answered += AppCompletePage_Answered;
            await Navigation.PushModalAsync(new NavigationPage(view), true);
            ResetApplication();
        }

        private void ResetApplication()
        {
            Wizard.CloseStep(false);
            Wizard.OpenStep(0, false);

            foreach (var step in Wizard.Steps)
            {
                step.Button.Icon = "ico_arrow_bottom";
            }

            foreach (var step in ViewModel.Children)
            {
                (step as IWizardStep).Form?.Reset();
            }

            ViewModel.AcceptedTCBoth = false;
            ViewModel.AcceptedTCIMD = false;
            ViewModel.AcceptedTCMemberOnly = false;
            ViewModel.AcceptedFinancingTC = false;
            ViewModel.SignatureImage = null;

            ClearPaymentViews(StepPayment.ContentView.Content as PaymentBaseView);
            ClearPaymentViews(StepTNAllAccess.ContentView.Content as PaymentBaseView);

            SetTNAllAccessVisible(false);

            var mState = (StepPersonal.ContentView.Content as PersonalView).FindByName<TNPickerCell>("CellState");
            if (mState != null)
            {
                mState.Reset();
            }

            var mMonth = (StepPayment.ContentView.Content as PaymentBaseView).FindByName<TNPickerCell>("CellCCExpDateMonth");
            if (mMonth != null)
            {
                mMonth.Reset();
            }

            var mYear = (StepPayment.ContentView.Content as PaymentBaseView).FindByName<TNPickerCell>("CellCCExpDateYear");
            if (mYear != null)
            {
                mYear.Reset();
            }

            var mDateOfBirth = (StepPersonal.ContentView.Content as PersonalView).FindByName<TNDateCell>("CellDateOfBirth");
            if (mDateOfBirth != null)
            {
                mDateOfBirth.Reset();
            }

            (StepPlan.ContentView.Content as PlanView).Reset();

            if (Device.RuntimePlatform == Device.iOS)
            {
                var planView = StepPlan.ContentView.Content as PlanView;
                ViewModel.Children.Remove(planView.ViewModel);
                planView = TNViewsManager.CreateView<PlanViewModel>() as PlanView;
                StepPlan.ContentView.Content = planView;
                ViewModel.Children.Insert(1, planView.ViewModel);
            }
        }

        private void ClearPaymentViews(PaymentBaseView paymentView)
        {
            paymentView.ViewModel.SignatureImage = null;
            paymentView.ViewModel.CheckImage = null;
            paymentView.ViewModel.ACHForm.Reset();
            paymentView.ViewModel.CCForm.Reset();
        }

        private void FillFields()
        {

            var fakeEmail = GetFakeEmailAddress();

            // Step Personal
            var model = (StepPersonal.ContentView.Content as PersonalView).ViewModel;
            model.FirstName.Value = "Alex";
            model.LastName.Value = "Sample";
            model.Email.Value = fakeEmail;
            model.EmailVerify.Value = fakeEmail;
            model.Address.Value = "Address 1";
            model.City.Value = "Davie";
            model.State.Value = "Florida";
            model.HomePhone.Value = "555-555-0100";
            model.SSN.Value = GenerateFakeSSn();
            model.ZipCode.Value = "33180";
            model.DateOfBirth.Value = DateTime.Today.AddYears(-22);

            // Step Upline
            var model2 = (StepUpline.ContentView.Content as UplineView).ViewModel;
            model2.HostName.Value = "Alex Sample";
            model2.HostSSN.Value = "123-22-1123";
            model2.PlacementName.Value = "Jamie Sample";
            model2.PlacementSSN.Value = "123-22-3342";

            // Step Payment
            var model3 = (StepPayment.ContentView.Content as PaymentView).ViewModel;
            model3.CCAccountNumber.Value = "4012000033330026";
            model3.CCName.Value = "Alex Sample";
            model3.CCExpDateMonth.Value = "12";
            model3.CCExpDateYear.Value = "2019";
            model3.ACHName.Value = "Hello moto";
            model3.ACHAccountNumber.Value = "125108366";
            model3.ACHRoutingNumber.Value = "125108366";

            // Step QUABETO All Access Payment
            var model4 = (StepTNAllAccess.ContentView.Content as TNAllAccessPaymentView).ViewModel;
            model4.CCAccountNumber.Value = "4012000033330026";
            model4.CCName.Value = "Lee Sample";
            model4.CCExpDateMonth.Value = "12";
            model4.CCExpDateYear.Value = "2019";
            model4.ACHName.Value = "Hello 123";
            model4.ACHAccountNumber.Value = "125108366";
            model4.ACHRoutingNumber.Value = "125108366";

            // Step Financing Application
            var model5 = (StepFinancingApplication.ContentView.Content as FinancingApplicationView).ViewModel as FinancingApplicationViewModel;
            model5.NumberOfYears.Value = "2";
            model5.NumberOfMonths.Value = "6";

            model5.DriversLicence.Value = "123123123";
            model5.LivingStatus.Value = "Rent";
            model5.State.Value = "Florida";

            model5.EmployerName.Value = "Sample Employer";
            model5.EmployerAddress.Value = "Sample employer address";
            model5.EmployerCity.Value = "Sample employer city";
            model5.EmployerState.Value = "Florida";
            model5.EmployerZipCode.Value = "33180";
            model5.NumberOfYearsEmployed.Value = "5";
            model5.NumberOfMonthsEmployed.Value = "10";
            model5.BusinessPhone.Value = "555-555-0100";
            model5.Occupation.Value = "Salesman";
            model5.Salary.Value = "30000";
            model5.SalaryPer.Value = "Year";
            model5.BestTimeReached.Value = "P.M.";
            model5.BestPlaceReached.Value = "Home";

        }

        #region Overrided methods

        public async override void ResultSetted(IList<ViewModelResult> results)
        {
            if (results.Count > 0)
            {
                if (results[0].Code == ApplicationViewModel.SignatureMissingError.ToString())
                {
                    var signaturePage = new SignaturePage();
                    signaturePage.SavedSignature += SignaturePage_SavedSignature;
                    var signature = new NavigationPage(signaturePage);
                    signature.BarBackgroundColor = Styles.ToolbarColor;
                    DependencyService.Get<QUABETO.Recruitment.Core.Common.ISignaturePadText>().TextPad("APPLICANT MUST SIGN HERE");
                    await Navigation.PushModalAsync(signature);
                }
                else if (results[0].Code == ApplicationViewModel.ServerError.ToString())
                {
                    await DisplayAlert("Error", results[0].Message, "Ok");
                }
                else
                {
                    await DisplayAlert("Error", results[0].Message, "Ok");
                }
            }
            else
            {
                base.ResultSetted(results);
            }
        }

        #endregion

        private string GetFakeEmailAddress()
        {
            var d = new System.DateTimeOffset(DateTime.Now);
            return String.Format("debug{0}@generated.com", d.ToUnixTimeSeconds());
        }

        private string GenerateFakeSSn()
        {
            var r = new Random();

            var first = r.Next(100, 999);
            var second = r.Next(10, 99);
            var third = r.Next(1000, 9999);

            return String.Format("{0}-{1}-{2}", first, second, third);
        }

        private void AppCompletePage_Answered(bool answer)
        {
            if (answer)
            {
                Xamarin.Forms.MultiPage<Xamarin.Forms.Page> multiPage = TabMenuPage.Current;
                multiPage.CurrentPage = multiPage.Children[(int)TabbedViewModelType.ProductsVm];
            }
        }

        #endregion
    }
}
