/*
 * Plan-selection form whose segmented controls decide which cells and page sections are visible.
 * Most of them also clear the parent ApplicationPage's terms acceptances. Every change handler
 * except the payment-method one sets AcceptedTCBoth, AcceptedTCIMD and AcceptedTCMemberOnly to
 * false, so any earlier acceptance is dropped after a plan choice changes. The handlers reach the
 * page through exactly three Parent hops, so this view must sit three levels below an
 * ApplicationPage. The payment-method cell is shown only when
 * GlobalService.SiteConfigs.IsFinancingEnabled is true.
 */
using Plugin.Segmented.Control;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Application;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Application
{
    public partial class PlanView : TNContentView
    {
        public PlanViewModel ViewModel
        {
            get => (PlanViewModel)base.ViewModel;
        }


        public PlanView()
        {
            InitializeComponent();

            //If financing option is disabled
            CellPaymentMethod.ContentVisible = GlobalService.SiteConfigs.IsFinancingEnabled;
        }


        /// <summary>
        /// Calls the base first and then, on iOS only, attaches the appearing and disappearing
        /// handlers, which have empty bodies.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (Device.RuntimePlatform == "iOS")
            {
                ViewModel.ViewAppearing += ViewModel_ViewAppearing;
                ViewModel.ViewDisappearing += ViewModel_ViewDisappearing;
            }

        }


        void ViewModel_ViewAppearing()
        {
        }

        void ViewModel_ViewDisappearing()
        {
        }


        private void MembershipType_ValueChanged(object sender, EventArgs e)
        {
            SegmentedControl control = sender as SegmentedControl;

            //If financing option is disabled or if IMD selected membership as the only membership type
            //Payment Method is not visible
            this.CellPaymentMethod.ContentVisible = GlobalService.SiteConfigs.IsFinancingEnabled && (control.SelectedSegment != 2);

            //Resets TC checkboxes when one of planview views get changed
            ApplicationPage appPage = this.Parent.Parent.Parent as ApplicationPage;

            appPage.ViewModel.AcceptedTCBoth = false;
            appPage.ViewModel.AcceptedTCIMD = false;
            appPage.ViewModel.AcceptedTCMemberOnly = false;
        }

        private void BeIMD_ValueChanged(object sender, EventArgs e)
        {
            //Resets TC checkboxes when one of planview views get changed
            ApplicationPage appPage = this.Parent.Parent.Parent as ApplicationPage;

            appPage.ViewModel.AcceptedTCBoth = false;
            appPage.ViewModel.AcceptedTCIMD = false;
            appPage.ViewModel.AcceptedTCMemberOnly = false;

            SegmentedControl control = sender as SegmentedControl;

            // Only segment 1 shows the TNAllAccess cell.
            this.CellTNAllAccess.ContentVisible = (control.SelectedSegment == 1);

            // The page-level TNAllAccess section needs both this control on segment 1 and the view
            // model's TNAllAccess value equal to 1. For example, BeIMD on 1 with TNAllAccess 0
            // shows the cell but keeps the page section hidden.
            appPage.SetTNAllAccessVisible(control.SelectedSegment == 1 && (int)ViewModel.TNAllAccess.Value == 1);
        }

        private void TNAllAccess_ValueChanged(object sender, EventArgs e)
        {
            //Resets TC checkboxes when one of planview views get changed
            ApplicationPage appPage = this.Parent.Parent.Parent as ApplicationPage;

            appPage.ViewModel.AcceptedTCBoth = false;
            appPage.ViewModel.AcceptedTCIMD = false;
            appPage.ViewModel.AcceptedTCMemberOnly = false;

            // Segment 1 shows the page's TNAllAccess section and any other segment hides it. This
            // check does not look at the BeIMD selection.
            if ((sender as TNSegmentedControl).SelectedSegment == 1)
            {
                appPage.SetTNAllAccessVisible(true);
            }
            else
            {
                appPage.SetTNAllAccessVisible(false);
            }
        }

        /// <summary>
        /// This handler leaves the terms acceptances as they are. Segment 1 shows the page's
        /// financing options and any other segment hides them.
        /// </summary>
        private void PaymentMethod_ValueChanged(object sender, EventArgs e)
        {
            bool financingVisible = false;

            if ((sender as TNSegmentedControl).SelectedSegment == 1)
            {
                financingVisible = true;
            }

            (this.Parent.Parent.Parent as ApplicationPage).SetFinancingOptionsVisible(financingVisible);
        }

        private void SaveMoney_ValueChanged(object sender, EventArgs e)
        {
            //Resets TC checkboxes when one of planview views get changed
            ApplicationPage appPage = this.Parent.Parent.Parent as ApplicationPage;

            appPage.ViewModel.AcceptedTCBoth = false;
            appPage.ViewModel.AcceptedTCIMD = false;
            appPage.ViewModel.AcceptedTCMemberOnly = false;
        }


        protected override void ViewModel_Validated(object sender, IList<ValidationResult> results)
        {

            // Only the first result is read, so results must hold at least one entry. An
            // ErrorResult raises an alert with its message, and any other result type is ignored.
            ValidationResult result = results[0];


            if (result is ErrorResult)
            {
                App.Current.MainPage.DisplayAlert("Error", result.Message, "Ok");

            }
        }

        /// <summary>
        /// Calls Reset on each of the four plan cells in turn. It does not itself touch the page's
        /// terms flags.
        /// </summary>
        public void Reset()
        {
            CellMembershipType.Reset();
            CellPaymentMethod.Reset();
            CellBeIMD.Reset();
            CellTNAllAccess.Reset();
        }
    }
}
