/*
 * An agreement to accept: the terms text above a switch labelled with the acceptance sentence.
 * Toggling the switch sets IsAccepted and raises AcceptedChanged.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class AgreementView : ContentView
    {
        /// <summary>
        /// Each new value is pushed straight into the _terms label. The default is null, so the
        /// terms stay blank until Text is set.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(AgreementView), null,
            propertyChanged: (b, o, n) => ((AgreementView)b)._terms.Text = (string)n);

        /// <summary>
        /// Xamarin.Forms raises propertyChanged only on a change, not for a default value. So
        /// _acceptance below starts with this same default text, or the label would stay empty
        /// until AcceptanceText is set.
        /// </summary>
        public static readonly BindableProperty AcceptanceTextProperty = BindableProperty.Create(
            nameof(AcceptanceText), typeof(string), typeof(AgreementView), "I accept the terms",
            propertyChanged: (b, o, n) => ((AgreementView)b)._acceptance.Text = (string)n);

        readonly Label _terms = new Label();
        readonly Label _acceptance = new Label { Text = "I accept the terms", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
        readonly Switch _switch = new Switch();

        public event EventHandler AcceptedChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string AcceptanceText
        {
            get => (string)GetValue(AcceptanceTextProperty);
            set => SetValue(AcceptanceTextProperty, value);
        }

        /// <summary>
        /// This has no bindable property of its own; it reads and writes the switch. Setting a
        /// different value fires Toggled, so AcceptedChanged is raised for changes made in code as
        /// well as by the user.
        /// </summary>
        public bool IsAccepted
        {
            get => _switch.IsToggled;
            set => _switch.IsToggled = value;
        }

        public AgreementView()
        {
            // The event is raised with this view as sender and empty arguments, so handlers read
            // IsAccepted for the new state.
            _switch.Toggled += (s, e) => AcceptedChanged?.Invoke(this, EventArgs.Empty);
            Content = new StackLayout
            {
                Children =
                {
                    _terms,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _acceptance, _switch } }
                }
            };
        }
    }
}
