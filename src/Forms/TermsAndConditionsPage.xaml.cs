/*
 * Shows the terms the server gives for the application (or its financing) with the acceptance
 * sentence. Accept (once the switch is on) or Decline raises Finished with the answer, and the
 * page closes itself.
 */
using System;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public partial class TermsAndConditionsPage : TNContentPage
    {
        public new TermsAndConditionsViewModel ViewModel => (TermsAndConditionsViewModel)base.ViewModel;

        public event Action<bool> Finished;

        public TermsAndConditionsPage()
        {
            InitializeComponent();
        }

        async void Close(bool accepted)
        {
            await Navigation.PopModalAsync();
            Finished?.Invoke(accepted);
        }

        void BtnAccept_Clicked(object sender, EventArgs e) => Close(SwAccept.IsToggled);

        void BtnDecline_Clicked(object sender, EventArgs e) => Close(false);
    }
}
