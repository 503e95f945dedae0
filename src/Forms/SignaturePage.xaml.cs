/*
 * Modal page that captures a signature and passes its image bytes to SavedSignature subscribers.
 * Shortly after appearing, it keeps the pad's blank image as a baseline. Done checks the current
 * image against that baseline and a minimum byte length, then raises the event and closes. Cancel
 * clears the image and closes.
 */
using System;
using Acr.UserDialogs;
using ZalveTo.Recruitment.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    public partial class SignaturePage : ContentPage
    {
        #region Constants

        private const int SIGNATURE_MINIMUM_LENGTH = 3500;

        #endregion

        #region Fields

        private byte[] _initialImage;

        #endregion

        #region Events

        public event EventHandler<byte[]> SavedSignature;

        #endregion

        #region Properties

        public byte[] SignatureImage { get; set; }

        #endregion

        #region Constructors

        public SignaturePage()
        {
            InitializeComponent();

            ToolbarItems.Add(new ToolbarItem("Done", "", Done, ToolbarItemOrder.Secondary));
            ToolbarItems.Add(new ToolbarItem("Cancel", "", Cancel, ToolbarItemOrder.Secondary, -1));
        }

        #endregion

        #region Private and protected methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromMilliseconds(500), delegate
           {
               // The 500 ms delay lets the pad render before its blank image is taken as the empty
               // baseline.
               _initialImage = Signature.GetBinaryImage();
           });
        }

        private void Done()
        {
            // IsEmpty runs first and refreshes SignatureImage, so the length check reads the
            // current drawing; a 3000-byte image fails the 3500 minimum.
            if (IsEmpty() || SignatureImage.Length < SIGNATURE_MINIMUM_LENGTH)
            {
                DisplayAlert("Error", "Please enter a larger signature", "Ok");
                return;
            }

            SavedSignature?.Invoke(this, SignatureImage);
            Navigation.PopModalAsync();
        }

        private bool IsEmpty()
        {
            SignatureImage = Signature.GetBinaryImage();

            // A same-size image counts as empty only if every byte matches the baseline.
            if (SignatureImage.Length == _initialImage.Length)
            {
                var empty = true;

                for (var i = 0; i < SignatureImage.Length; i++)
                {
                    if (SignatureImage[i] != _initialImage[i])
                    {
                        empty = false;
                        break;
                    }
                }
                return empty;
            }
            else if (SignatureImage.Length == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void Cancel()
        {
            SignatureImage = null;
            Navigation.PopModalAsync();
        }

        #endregion
    }
}
