/*
 * Edits a text Field inside a list cell: the entry's Text binds to Field.Value, losing focus runs
 * Field.Validate and shows the result, and pressing return raises Completed with the cell as
 * sender. Taps anywhere on the cell or its main layout focus the entry. Handlers attached in
 * OnAppearing are detached in OnDisappearing, and error text appears only after the parent form
 * has been validated.
 */
using System;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class TNEntryCell : ViewCell
	{
		public static readonly BindableProperty FieldProperty = BindableProperty.Create(nameof(Field), typeof(Field), typeof(TNEntryCell));

		public Field Field
		{
			get => (Field)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
		}

		public event EventHandler Completed;

		public bool AutoSuggestions { get; set; } = true;

		public Keyboard Keyboard { get; set; }

        public TNEntry.ReturnKeyTypes ReturnKeyType
        {
            set => TxtValue.ReturnKeyType = value;
        }

        public double TitleFontSize
        {
            set => LblTitle.FontSize = value;
        }

        public TNEntryCell()
		{
			InitializeComponent();

            Tapped += Handle_Tapped;

            // To ensure the entire cell is clickable
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>  {
                TxtValue.Focus();
            };
            slMain.GestureRecognizers.Add(tapGestureRecognizer);

			// Reset the secure keyboard after creating it, so the
			// system resets it and keeps changing...
            TxtValue.Keyboard = Keyboard.Create(KeyboardFlags.None);
            // Defaults the return key to Next; a page can change it through ReturnKeyType after
            // construction.
            ReturnKeyType = TNEntry.ReturnKeyTypes.Next;
		}

		protected override void OnAppearing()
		{
            base.OnAppearing();

            if (TxtValue.BindingContext != this)
                TxtValue.BindingContext = this;

            if (LblTitle.BindingContext != this)
                LblTitle.BindingContext = this;

            // Completed is raised with the cell, not the entry, as sender, so a page can tell
            // which field finished.
            TxtValue.Completed += TxtValue_Completed;
            TxtValue.Unfocused += TxtValue_Unfocused;
            Field.Validated += Field_Validated;

            // The entry gets a plain keyboard first and then the one in the Keyboard property,
            // which stays null unless a caller sets it.
            TxtValue.Keyboard = Keyboard.Create(KeyboardFlags.None);

            // The else branch matters when the same cell shows another field: without it, a title
            // marked for a required field would keep its star.
            if (Field.RequiredMark)
            {
                LblTitle.Text = Field.Title + " *";
            }
            else
            {
                LblTitle.Text = Field.Title;
            }

            TxtValue.Keyboard = Keyboard;

            ShowError(Field.ValidationResult);
		}

		protected override void OnDisappearing()
		{
            base.OnDisappearing();

            TxtValue.Completed -= TxtValue_Completed;
            TxtValue.Unfocused -= TxtValue_Unfocused;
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
		/// A FieldErrorResult supplies its Reason and any other result its Message; a null result
		/// clears the label.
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

        /// <summary>
        /// Clears the message every time, unlike ShowError, which does nothing until the form was
        /// validated.
        /// </summary>
        public void ClearError()
        {
            LblError.Text = "";
        }
	}
}
