/*
 * Edits a date Field inside a list cell: when the cell appears, the picker takes its limits and
 * selected date from the field, a picked date is written back to Field.Value, and losing focus
 * runs Field.Validate. Handlers attached in OnAppearing are detached in OnDisappearing, so the two
 * must stay paired. Error text appears only after the field's parent form has been validated.
 */
using System;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class TNDateCell : ViewCell
	{
		public static readonly BindableProperty FieldProperty = BindableProperty.Create(nameof(Field), typeof(Field), typeof(TNDateCell));

		public Field Field
		{
			get => (Field)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
		}

		public event EventHandler Completed;

        public double TitleFontSize
        {
            set => LblTitle.FontSize = value;
        }

        public TNDateCell()
		{
			InitializeComponent();

            this.Tapped += Handle_Tapped;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The XAML bindings read Field.Title, Field.MinValue and Field.Value, so the controls'
			// context must be the cell itself rather than whatever context the list supplies.
			if (TxtValue.BindingContext != this)
                TxtValue.BindingContext = this;

			if (LblTitle.BindingContext != this)
				LblTitle.BindingContext = this;

			// The limits and selected date are copied only when the field's minimum differs from
			// the picker's, so a reappearing cell whose picker already matches keeps its current
			// selection.
			if ((Field.MinValue as DateTime?) != TxtValue.MinimumDate)
			{
				if (Field.MinValue != null && Field.MinValue is DateTime)
					TxtValue.MinimumDate = (DateTime)Field.MinValue;
				if (Field.MaxValue != null && Field.MaxValue is DateTime)
					TxtValue.MaximumDate = (DateTime)Field.MaxValue;
				if (Field.Value != null && Field.Value is DateTime)
					TxtValue.SelectedDate = (DateTime)Field.Value;
				else
					TxtValue.SelectedDate = null;
			}

            if (Field.RequiredMark)
            {
                LblTitle.Text = Field.Title + " *";
            }
            else
            {
                LblTitle.Text = Field.Title;
            }

            TxtValue.Unfocused += TxtValue_Unfocused;
			TxtValue.DateSelected += TxtValue_DateSelected;
			// Validation started elsewhere, such as for the whole form, reaches this cell through
			// this event.
			Field.Validated += Field_Validated;

            // Shows the stored result at once, so a cell that appears again shows the field's last
            // error without waiting for a new validation.
            ShowError(Field.ValidationResult);
        }

        public void Reset()
        {
            // Very odd behaviour, but this works to reset the picker
            TxtValue.SelectedDate = null;
        }

        protected override void OnDisappearing()
		{
			base.OnDisappearing();

            TxtValue.Unfocused -= TxtValue_Unfocused;
			TxtValue.DateSelected -= TxtValue_DateSelected;
			Field.Validated -= Field_Validated;
		}

        private void Handle_Tapped(object sender, EventArgs e)
        {
            TxtValue.Focus();
        }

        private void TxtValue_Completed(object sender, EventArgs e)
		{
			Completed?.Invoke(this, e);
		}

		public void Focus()
		{
			TxtValue.Focus();
		}

		private void TxtValue_DateSelected(object sender, DateChangedEventArgs e)
		{
			Field.Value = e.NewDate;
		}

		private void TxtValue_Unfocused(object sender, FocusEventArgs e)
		{
            var result = Field.Validate();
            ShowError(result);
        }

		private void Field_Validated(object sender, ValidationResult result)
		{

            ShowError(result);
		}

		/// <summary>
		/// Stays silent until the parent form has been validated. After that, a FieldErrorResult
		/// shows its Reason, any other result shows its Message, and a null result clears the
		/// label.
		/// </summary>
		private void ShowError(ValidationResult result)
		{
            if (Field.Parent == null)
                return;
            
            if (!Field.Parent.WasValidated)
				return;

			if (result != null)
			{
                if (result is FieldErrorResult)
                    LblError.Text = ((FieldErrorResult)result).Reason;
                else
				    LblError.Text = result.Message;
			}
			else
            {
				LblError.Text = "";
			}
        }
	}
}
