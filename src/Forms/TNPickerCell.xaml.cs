/*
 * Lets the user choose a Field's value from its Options in a list cell. Option strings replace
 * the picker's items when the binding context changes. On appearing, the picker selects Field.Value and
 * then keeps the two in step both ways: the picker's selection writes Field.Value, and a Value
 * change on the field moves the picker. Validation results raised by the field are shown once the
 * parent form has been validated.
 */
using System;
using System.ComponentModel;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class TNPickerCell : ViewCell
	{
		public static readonly BindableProperty FieldProperty = BindableProperty.Create(nameof(Field), typeof(Field), typeof(TNPickerCell));

		public Field Field
		{
			get => (Field)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
		}

        public double TitleFontSize
        {
            set => LblTitle.FontSize = value;
        }

        public event EventHandler Completed;

        public TNPickerCell()
		{
			InitializeComponent();

            Tapped += Handle_Tapped;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

            Field.Validated += Field_Validated;
            
            ShowError(Field.ValidationResult);

            TxtValue.SelectedIndexChanged += TxtValue_SelectedIndexChanged;
            
            if (Field.RequiredMark)
            {
                LblTitle.Text = Field.Title + " *";
            }
            else
            {
                LblTitle.Text = Field.Title;
            }

            Field.PropertyChanged += Field_PropertyChanged;

            // Shows the field's current value each time the cell appears.
            TxtValue.SelectedItem = Field.Value;
		}

        /// <summary>
        /// Catches changes to Value made outside the cell and moves the picker to the new item;
        /// other property names are ignored.
        /// </summary>
        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                Field.Value = (sender as Field).Value;
                TxtValue.SelectedItem = Field.Value;
            }
        }

        /// <summary>
        /// Stores the selected item itself, not its index, in Field.Value.
        /// </summary>
        private void TxtValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            Field.Value = TxtValue.SelectedItem;
        }

        public void Reset()
        {
            // Very odd behaviour, but this works to reset the picker
            TxtValue.SelectedIndex = -1;
        }

        protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// The XAML binds the title to Field.Title, so the context is pointed at the cell.
			if (TxtValue.BindingContext != this)
				TxtValue.BindingContext = this;

			if (LblTitle.BindingContext != this)
				LblTitle.BindingContext = this;

			// To initialize the picker
			TxtValue.Items.Clear();
			if (Field.Options != null)
			{
				// Options are added as their ToString text, in the order Field.Options gives them.
				foreach (var option in Field.Options)
					TxtValue.Items.Add(option.ToString());
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			Field.Validated -= Field_Validated;
            Field.PropertyChanged -= Field_PropertyChanged;
            TxtValue.SelectedIndexChanged -= TxtValue_SelectedIndexChanged;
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

		private void TxtValue_Unfocused(object sender, FocusEventArgs e)
		{
            var result = Field.Validate();
            ShowError(result);
        }

		private void Field_Validated(object sender, ValidationResult result)
		{
            ShowError(result);
		}

		private void ShowError(ValidationResult result)
		{
            if (Field.Parent == null)
                return;

			if (!Field.Parent.WasValidated)
				return;

			// A FieldErrorResult supplies its Reason and any other result its Message; null clears
			// the label.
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
