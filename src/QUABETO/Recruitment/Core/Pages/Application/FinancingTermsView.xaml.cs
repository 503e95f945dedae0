/*
 * Forwards a tapped list entry to the bound view model as the chosen financing option, ignoring
 * taps on items that are not FinancingTerms.
 */
using QUABETO.Recruitment.Core.Domain;
using QUABETO.Recruitment.Core.ViewModels.Application;
using Xamarin.Forms;

namespace QUABETO.Recruitment.Core.Pages.Application
{
    public partial class FinancingTermsView : ZalveTo.Recruitment.Forms.TNContentView
    {
        public FinancingTermsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The explicit cast throws if the base view model is another type, and yields null when
        /// none is set.
        /// </summary>
        public FinancingTermsViewModel ViewModel => (FinancingTermsViewModel)base.ViewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        void lnFinancingTerms_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as FinancingTerms;
            // The "as" cast yields null for other item types, so those taps are skipped.
            if (item != null) {
                ViewModel.SelectItem(item);
            }
                
        }
    }
}
