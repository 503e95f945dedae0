/*
 * A content view that shows one form Field: its title, its placeholder, its current value and an
 * error label. It binds to the Field through a two-way bindable property, and each time the Field
 * is replaced it moves its Validated subscription to the new one. Validation runs when the entry
 * loses focus, and results also arrive whenever the Field raises Validated. Both paths meet in
 * ShowError. Tapping the container focuses the entry, and the entry's Completed event is raised
 * again as this view's Completed.
 */
using System;
using Xamarin.Forms;
using ZalveTo.Recruitment.ViewModels;
using System.Runtime.CompilerServices;
using ZalveTo.Recruitment.Forms;

namespace QUABETO.Recruitment.Core.Common.Controls.Forms
{
    public partial class DynamicFormEntry : ContentView
    {
        /// <summary>
        /// Two-way by default, so a binding on Field can also push changes back to its source.
        /// </summary>
        public static readonly BindableProperty FieldProperty =
            BindableProperty.Create("Field", typeof(Field), typeof(DynamicFormEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public bool AutoSuggestions { get; set; } = true;
        public DynamicFormEntry()
        {
            InitializeComponent();

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += slMain_Tapped;
            slMain.GestureRecognizers.Add(tapGestureRecognizer);

            // KeyboardFlags.None turns off capitalization, spellcheck and suggestions for the
            // entry.
            txtValue.Keyboard = Keyboard.Create(KeyboardFlags.None);

            ReturnKeyType = TNEntry.ReturnKeyTypes.Next;
            // Removing each handler before adding it keeps at most one subscription of each.
            txtValue.Completed -= TxtValue_Completed;
            txtValue.Completed += TxtValue_Completed;

            txtValue.Unfocused -= TxtValue_Unfocused;
            txtValue.Unfocused += TxtValue_Unfocused;
        }
        public Field Field
        {
            get => (Field)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }

        public TNEntry.ReturnKeyTypes ReturnKeyType
        {
            set
            {
                txtValue.ReturnKeyType = value;
            }
        }

        public double TitleFontSize
        {
            set
            {
                lblTitle.FontSize = value;
            }
        }

        public event EventHandler Completed;
        public Keyboard Keyboard { get; set; }

        /// <summary>
        /// SetValue raises this before the new value is stored, so Field still returns the outgoing
        /// Field here. Its handler is detached so a discarded Field stops updating this view.
        /// </summary>
        protected override void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);

            if (propertyName == nameof(Field) && Field != null)
            {
                Field.Validated -= Field_Validated;
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Field) && Field != null)
            {
                Field.Validated -= Field_Validated;
                Field.Validated += Field_Validated;

                txtValue.Placeholder = Field.Placeholder;

                // A null value leaves any existing entry text in place rather than clearing it.
                if (Field.Value != null)
                {
                    txtValue.Text = Field.Value.ToString();
                }

                // For example, the title "Name" with RequiredMark set is shown as "Name *".
                if (Field.RequiredMark)
                {
                    lblTitle.Text = $"{Field.Title} *";
                }
                else
                {
                    lblTitle.Text = Field.Title;
                }
            }
        }

        private void slMain_Tapped(object sender, EventArgs e)
        {
            txtValue.Focus();
        }

        private void TxtValue_Completed(object sender, EventArgs e)
        {
            Completed?.Invoke(this, e);
        }

        private void TxtValue_Unfocused(object sender, FocusEventArgs e)
        {
            // Field must be set by the time focus leaves the entry, because Validate is called on
            // it directly.
            var validation = Field.Validate();

            ShowError(validation);
        }

        private void Field_Validated(object sender, ValidationResult result)
        {
            ShowError(result);
        }

        /// <summary>
        /// Leaves the label unchanged until the Field has a Parent reporting WasValidated. After
        /// that, a FieldErrorResult shows its Reason, any other result shows its Message, and null
        /// clears the label.
        /// </summary>
        private void ShowError(ValidationResult result)
        {
            if (Field.Parent == null)
            {
                return;
            }

            if (!Field.Parent.WasValidated)
            {
                return;
            }

            if (result != null)
            {
                if (result is FieldErrorResult fieldError)
                {
                    lblError.Text = fieldError.Reason;
                }
                else
                {
                    lblError.Text = result.Message;
                }
            }
            else
            {
                lblError.Text = "";
            }
        }

        public void ClearError()
        {
            lblError.Text = "";
        }

    }
}
