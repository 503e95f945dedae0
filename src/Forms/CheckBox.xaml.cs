/*
 * A checkbox drawn as a checked or unchecked image. Each tap flips IsChecked and raises
 * CheckedChange, and any change to IsChecked, from a tap or a binding, swaps the image.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class CheckBox : ContentView
    {
        /// <summary>
        /// Binds two-way by default, so a tap's new value flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            propertyName: nameof(IsChecked),
            returnType: typeof(bool),
            declaringType: typeof(CheckBox),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (sender, oldValue, newValue) => ((CheckBox)sender).OnIsCheckedChanged((bool)oldValue, (bool)newValue)
        );

        public event EventHandler CheckedChange;

        public CheckBox()
        {
            InitializeComponent();
            // The change callback does not run for the default false, so the unchecked image is
            // set here.
            SetupCheckBoxImage(false);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => {
                IsChecked = !IsChecked;
                SetupCheckBoxImage(IsChecked);
                // Raised only for taps, with null event args; changes made through a binding or in
                // code do not raise it.
                CheckedChange?.Invoke(this, null);
            };

            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        void OnIsCheckedChanged(bool oldValue, bool newValue)
        {
            SetupCheckBoxImage(newValue);
        }

        private void SetupCheckBoxImage(bool isChecked)
        {
            checkBoxImage.Source = isChecked
                ? CacheImageExtension.GetImage("checked.png")
                : CacheImageExtension.GetImage("unchecked.png");
        }
    }
}
