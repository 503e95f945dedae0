/*
 * Payment form with a segmented control that switches between a credit card section and an ACH
 * section. Pressing Completed in an entry cell moves focus to the next entry cell, and the last
 * cell runs validation. Tapping the signature image opens a modal page whose saved bytes go back
 * to the view model. The view subscribes to the view model's PropertyChanged so the check image
 * container can follow CheckImage changes. Its validation handler alerts the first result when it
 * is an ErrorResult.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using UserDialogs = Acr.UserDialogs.UserDialogs;
using Plugin.Segmented.Control;
using Plugin.Segmented.Event;
using ZalveTo.Recruitment.ViewModels.Application;
using System.ComponentModel;

namespace ZalveTo.Recruitment.Forms
{
	public partial class PayFormView : TNContentView
	{
		public new PayFormViewModel ViewModel
		{
			get
			{
				// A direct cast, so a bound object of another non-null type throws
				// InvalidCastException rather than returning null.
				return (PayFormViewModel)base.ViewModel;
			}
		}

		public PayFormView()
		{
			InitializeComponent();

			SegPayment.OnSegmentSelected += SegPayment_OnSegmentSelected;

			var gesture = new TapGestureRecognizer();
			gesture.Tapped += IvSignature_Tapped;
			IvSignature.GestureRecognizers.Add(gesture);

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
		/// Segment 0 shows the card form and segment 1 the ACH form; the upload button and
		/// signature follow ACH visibility. RefreshCheckImage runs last because it reads the TvACH
		/// visibility just set.
		/// </summary>
		private void SegPayment_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
		{
			ViewModel.PaymentSelected = SegPayment.SelectedSegment;

			TvCreditCard.IsVisible = SegPayment.SelectedSegment == 0;
			TvACH.IsVisible = SegPayment.SelectedSegment == 1;

			BtnUploadCheck.IsVisible = TvACH.IsVisible;
			SignatureContainer.IsVisible = TvACH.IsVisible;

			RefreshCheckImage();
		}

		/// <summary>
		/// With four cells, Completed on index 2 focuses index 3, and Completed on index 3
		/// validates. If the next cell is not a TNEntryCell, nothing happens.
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
		/// Same focus chain as the card section, applied to the ACH cells.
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
		/// Holds the model that currently has the handler attached, so a binding context change can
		/// detach it before subscribing the new model.
		/// </summary>
		PayFormViewModel _observedViewModel;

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
				ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			}
		}

		void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CheckImage")
			{
				// The refresh is delayed by 400 ms and run on the main thread.
				FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromMilliseconds(400), () =>
				{
					RefreshCheckImage();
				});
			}
		}

		/// <summary>
		/// The signature page is wrapped in a NavigationPage so it has a styled bar. Its
		/// SavedSignature event feeds SignaturePage_SavedSignature.
		/// </summary>
		async void IvSignature_Tapped(object sender, EventArgs e)
		{
			var page = new SignaturePage();
			page.SavedSignature += SignaturePage_SavedSignature;

			var nav = new NavigationPage(page);
			nav.BarBackgroundColor = Styles.ToolbarColor;
			await Navigation.PushModalAsync(nav);
		}

		void SignaturePage_SavedSignature(object sender, byte[] e)
		{
			ViewModel.SignatureImage = e;
		}

		/// <summary>
		/// The container shows only when the check image has a source and the ACH form is visible.
		/// </summary>
		private void RefreshCheckImage()
		{
			if (IvCheck.Source != null && TvACH.IsVisible)
			{
				CheckImageContainer.IsVisible = true;
			}
			else
			{
				CheckImageContainer.IsVisible = false;
			}
		}

		/// <summary>
		/// Any non-empty result list goes to the base handler, and a camera error returns there
		/// before the alert. An empty list calls neither the base handler nor the alert.
		/// </summary>
		protected override void ViewModel_Validated(object sender, IList<ValidationResult> results)
		{
			if (results.Count > 0)
			{
				if (results[0].Code == PayFormViewModel.CameraError.ToString())
				{
					base.ViewModel_Validated(sender, results);
					return;
				}
			}

			if (results.Count > 0)
			{
				base.ViewModel_Validated(sender, results);
			}

			var validationResult = results.Count > 0 ? results[0] : null;
			if (validationResult is ErrorResult)
			{
				Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", validationResult.Message, "Ok");
			}
		}
	}
}
