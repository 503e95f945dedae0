/*
 * Payment view shared by several payment view models; its behaviour branches on the concrete view
 * model type. For the Application and ShoppingCart PaymentViewModel, the ACH form appears only
 * after the ACH terms are accepted, and that acceptance is stored on
 * ApplicationService.CurrentApplication. For TNAllAccessPaymentViewModel, an optional "use same
 * payment" segment fades the payment inputs. The choice between the summary list and the total
 * label is applied when the view gets a parent. Reset and ResetAch return the inputs and
 * visibility to their starting state.
 */
using System;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using ZalveTo.Recruitment.Core;
using UserDialogs = Acr.UserDialogs.UserDialogs;
using Plugin.Segmented.Event;
using ZalveTo.Recruitment.ViewModels.Application;
using ZalveTo.Recruitment.ViewModels.ShoppingCart;
using System.ComponentModel;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Services;

namespace ZalveTo.Recruitment.Forms
{
    public partial class PaymentBaseView : TNContentView
    {
        /// <summary>
        /// Read in OnParentSet and in the use-same-payment handler, so it must be set before the
        /// view is parented.
        /// </summary>
        public bool ShowUseSamePaymentControl { get; set; }

        /// <summary>
        /// True shows LvSummary and hides LblTotal; false does the reverse.
        /// </summary>
        public bool ShowSummaryListView { get; set; } = true;

        public new PaymentBaseViewModel ViewModel
        {
            get
            {
                return (PaymentBaseViewModel)base.ViewModel;
            }
        }

        public PaymentBaseView()
        {
            InitializeComponent();

            SegPayment.OnSegmentSelected += SegPayment_OnSegmentSelected;
            SegUseSamePayment.OnSegmentSelected += SegUseSamePayment_OnSegmentSelected;

            agreementControl.AcceptedChanged += AgreementControl_AcceptedChanged;
            agreementControl.IsVisible = false;
            
            foreach (var cell in CCSection)
            {
                if (cell is TNEntryCell)
                {
                    (cell as TNEntryCell).Completed += CCCell_Completed;
                }
            }

            foreach (var cell in ACHSection)
            {
                if (cell is TNEntryCell)
                {
                    (cell as TNEntryCell).Completed += ACHCell_Completed;
                }
            }
        }

        /// <summary>
        /// The choice is stored on the view model even when the segment is hidden; only the fading
        /// depends on visibility. Choosing Same gives opacity 0, so the inputs stay laid out but
        /// unseen, and LblPayInFull then appears if the control is enabled.
        /// </summary>
        private void SegUseSamePayment_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            if (ViewModel is TNAllAccessPaymentViewModel)
			{
				(ViewModel as TNAllAccessPaymentViewModel).UseSamePayment = SegUseSamePayment.SelectedSegment;
			}

			if (!SegUseSamePayment.IsVisible) return;
			
			var opacity = SegUseSamePayment.SelectedSegment == (int)UseSamePaymentState.Same ? 0 : 1;
            SegPayment.Opacity = opacity;
            TvCreditCard.Opacity = opacity;
            TvACH.Opacity = opacity;

            LblPayInFull.IsVisible = ShowUseSamePaymentControl && SegUseSamePayment.SelectedSegment == (int)UseSamePaymentState.Same;
        }

        /// <summary>
        /// For the two PaymentViewModel types, picking segment 1 with unaccepted terms hides both
        /// forms and shows the agreement. With terms accepted, it shows the ACH form instead. Other
        /// view model types only get PaymentSelected updated.
        /// </summary>
        private void SegPayment_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            ViewModel.PaymentSelected = SegPayment.SelectedSegment;
            if (ViewModel is TNAllAccessPaymentViewModel)
            {
                TvCreditCard.IsVisible = SegPayment.SelectedSegment == 0;
                TvACH.IsVisible = SegPayment.SelectedSegment == 1;
            }
            if (ViewModel is PaymentTNAllAccessViewModel)
            {
                TvCreditCard.IsVisible = SegPayment.SelectedSegment == 0;
                TvACH.IsVisible = SegPayment.SelectedSegment == 1;
            }
            if (ViewModel is ViewModels.Application.PaymentViewModel || ViewModel is ViewModels.ShoppingCart.PaymentViewModel)
            {
                TvCreditCard.IsVisible = SegPayment.SelectedSegment == 0;
				TvACH.IsVisible = (SegPayment.SelectedSegment == 1) && ApplicationService.CurrentApplication.IsAchTermsAccepted;
				
                agreementControl.IsVisible = (SegPayment.SelectedSegment == 1) && !ApplicationService.CurrentApplication.IsAchTermsAccepted;
            }
        }

        /// <summary>
        /// Acceptance is written to CurrentApplication too, because the segment handler reads it
        /// there. Unchecking hides the ACH form and brings the agreement back.
        /// </summary>
        private void AgreementControl_AcceptedChanged(object sender, EventArgs e)
        {
            ViewModel.IsAchTermsAccepted = agreementControl.IsAccepted;
			ApplicationService.CurrentApplication.IsAchTermsAccepted = agreementControl.IsAccepted;

            agreementControl.IsVisible = !ApplicationService.CurrentApplication.IsAchTermsAccepted;
			TvACH.IsVisible = ApplicationService.CurrentApplication.IsAchTermsAccepted;
		}

        /// <summary>
        /// Applied here rather than in the constructor so that property values assigned after
        /// construction take effect.
        /// </summary>
        protected override void OnParentSet()
		{
			base.OnParentSet();

            LvSummary.IsVisible = ShowSummaryListView;
            LblTotal.IsVisible = !ShowSummaryListView;

            SegUseSamePayment.IsVisible = ShowUseSamePaymentControl;
        }

        /// <summary>
        /// Completing a card cell focuses the next entry cell; the last cell validates.
        /// </summary>
        void CCCell_Completed(object sender, EventArgs e)
		{
			var cell = sender as ViewCell;
			var index = CCSection.IndexOf(cell);
			if (index < CCSection.Count - 1)
			{
                index++;
                if (CCSection[index] is TNEntryCell)
				{
					(CCSection[index] as TNEntryCell).Focus();
				}
			}
			else
			{
				ViewModel.ValidateAndShowErrors();
			}
		}

        /// <summary>
        /// Same focus chain for the ACH cells.
        /// </summary>
        void ACHCell_Completed(object sender, EventArgs e)
		{
			var cell = sender as ViewCell;
			var index = ACHSection.IndexOf(cell);
			if (index < ACHSection.Count - 1)
			{
                index++;
                if (ACHSection[index] is TNEntryCell)
				{
					(ACHSection[index] as TNEntryCell).Focus();
				}
			}
			else
			{
				ViewModel.ValidateAndShowErrors();
			}
		}

        /// <summary>
        /// Previous model, kept so its handler can be detached before subscribing the new one.
        /// </summary>
        PaymentBaseViewModel _observedViewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (_observedViewModel != null)
            {
                _observedViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            _observedViewModel = ViewModel;

            if (ViewModel != null)
            {
                // The total label is given the view model directly as its binding context.
                LblSummaryTotal.BindingContext = ViewModel;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            // All-access models never use the agreement control.
            if (ViewModel is TNAllAccessPaymentViewModel)
            {
                agreementControl.IsVisible = false;
            }

            if (ViewModel is PaymentTNAllAccessViewModel)
            {
                agreementControl.IsVisible = false;
            }
        }

        /// <summary>
        /// For CheckImage, the view scrolls to the bottom after 400 ms. For Total, the list height
        /// is resized: 3 payment items give 3 * 40 + 130 = 250.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "CheckImage")
            {
                FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromMilliseconds(400), () => 
                {
                    ScrollView.ScrollToAsync(0, ScrollView.ContentSize.Height, false);
                });
            }
            else if(e.PropertyName == "Total")
            {
                // Workaround to show the complete summary list
                LvSummary.HeightRequest = ViewModel.PaymentItems.Count * 40 + 130;
            }
        }

        /// <summary>
        /// When the page is not closing, any non-empty result goes to the base handler, and a
        /// camera error takes the same path. Empty results do nothing.
        /// </summary>
        protected override void ViewModel_Validated(object sender, IList<ValidationResult> results)
        {
			// If the parent view is close, we ignore the service call result
			var applicationPage = Parent.Parent.Parent as ApplicationPage;
			if(applicationPage != null && applicationPage.IsClosing)
			{
				return;
			}

			if (results.Count > 0)
			{
				if(results[0].Code == PaymentBaseViewModel.CameraError.ToString())
				{
					base.ViewModel_Validated(sender, results);
					return;
				}
			}

			if (results.Count > 0)
			{
				base.ViewModel_Validated(sender, results);
			}
        }

        void SignaturePage_SavedSignature(object sender, byte[] e)
        {
            ViewModel.SignatureImage = e;
        }

		/// <summary>
		/// The credit card segment shows only the card form. Any other segment hides both forms and
		/// shows the agreement, whatever CurrentApplication.IsAchTermsAccepted holds.
		/// </summary>
		public void ResetAch()
		{
			if (SegPayment.SelectedSegment == 0)
			{
				TvCreditCard.IsVisible = true;
				TvACH.IsVisible = false;

				agreementControl.IsVisible = false;
			}
			else
			{
				TvCreditCard.IsVisible = false;
				TvACH.IsVisible = false;

				agreementControl.IsVisible = true;
			}
		}

		/// <summary>
		/// Clears both forms, the check and signature images, cell errors and the expiry pickers,
		/// then puts the use-same-payment choice back to Same on both the view model and the
		/// segment.
		/// </summary>
		public void Reset()
		{
			ViewModel.CCForm.Reset();
			ViewModel.ACHForm.Reset();

			ViewModel.CheckImage = null;
			ViewModel.SignatureImage = null;

			// The `?.` skips cells that are not TNEntryCell.
			foreach (var cell in CCSection)
			{
				((cell as TNEntryCell))?.ClearError();
			}

			foreach (var cell in ACHSection)
			{
				(cell as TNEntryCell).ClearError();
			}

			if(CellCCExpDateMonth != null)
			{
				CellCCExpDateMonth.Reset();
			}

			if (CellCCExpDateYear != null)
			{
				CellCCExpDateYear.Reset();
			}

			if (ViewModel is TNAllAccessPaymentViewModel)
			{
				(ViewModel as TNAllAccessPaymentViewModel).UseSamePayment = (int)UseSamePaymentState.Same;
			}

			// The segment is reset as well as the view model, so the control shows the same state
			// as the stored value.
			SegUseSamePayment.SelectedSegment = (int)UseSamePaymentState.Same;
		}
    }
}
