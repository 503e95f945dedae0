/*
 * Delivery form with shipping and billing sections, whose entry cells pass focus onward when
 * completed. Completing the last billing cell runs validation. A segmented switch sets
 * ShippingUseBillAddress. Selecting segment 1 removes BillingSection from the table and calls
 * ConfigureFormFields(false), while the other choice puts the section back and calls
 * ConfigureFormFields(true). Cell_Completed looks for the sender in ShippingSection first and then
 * falls back to BillingSection, which is why handlers are attached only to cells in those two
 * sections.
 */
using Plugin.Segmented.Control;
using System;
using System.Collections.Generic;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.ShoppingCart;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.ShoppingCart
{
    public partial class DeliveryView : TNContentView
    {
        public DeliveryViewModel ViewModel
        {
            get => (DeliveryViewModel)base.ViewModel;
        }

        public DeliveryView()
        {
            InitializeComponent();

            foreach (var cell in ShippingSection)
            {
                if (cell is TNEntryCell)
                {
                    var entry = cell as TNEntryCell;
                    entry.Completed += Cell_Completed;
                }
            }

            foreach (var cell in BillingSection)
            {
                if (cell is TNEntryCell)
                {
                    var entry = cell as TNEntryCell;
                    entry.Completed += Cell_Completed;
                }
            }

            CellSameInfo.ValueChanged += CellSameInfo_ValueChanged;
        }

        private void Cell_Completed(object sender, EventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            int index = ShippingSection.IndexOf(cell);

            // The last shipping cell does nothing on completion, so focus does not move into the
            // billing section.
            if (index > -1)
            {
                if (index < ShippingSection.Count - 1)
                {
                    index++;

                    // Both entry and picker cells can take focus. A cell of any other type leaves
                    // focus unchanged.
                    if (ShippingSection[index] is TNEntryCell)
                        ((ShippingSection[index] as TNEntryCell)).Focus();

                    if (ShippingSection[index] is TNPickerCell)
                        ((ShippingSection[index] as TNPickerCell)).Focus();
                }
            }
            else
            {
                index = BillingSection.IndexOf(cell);
                // The index is advanced before the bounds check. For example, with 5 billing
                // cells, completing index 4 gives 5, which is not less than 5, so validation runs.
                index++;

                if (index < BillingSection.Count)
                {
                    if (BillingSection[index] is TNEntryCell)
                        ((BillingSection[index] as TNEntryCell)).Focus();

                    if (BillingSection[index] is TNPickerCell)
                        ((BillingSection[index] as TNPickerCell)).Focus();
                }
                else
                {
                    this.ViewModel.ValidateAndShowErrors();
                }
            }
        }

        /// <summary>
        /// This overrides with an empty body and does not call the base, so this view takes no
        /// action on validation results.
        /// </summary>
        protected override void ViewModel_Validated(object sender, IList<ValidationResult> results)
        {
        }

        private void CellSameInfo_ValueChanged(object sender, EventArgs e)
        {
            SegmentedControl segment = (SegmentedControl)sender;
            this.ViewModel.ShippingUseBillAddress = (segment.SelectedSegment == 1);

            if (this.ViewModel.ShippingUseBillAddress)
            {
                // Removing the billing section needs no guard. It is always followed by
                // ConfigureFormFields(false).
                this.TvDelivery.Root.Remove(BillingSection);
                this.ViewModel.ConfigureFormFields(false);
            }
            else
            {
                // The Contains guard keeps BillingSection from being added twice. Add places it at
                // the end of the table root, and ConfigureFormFields(true) runs only when the
                // section is actually re-added.
                if (!this.TvDelivery.Root.Contains(BillingSection))
                {
                    this.TvDelivery.Root.Add(BillingSection);
                    this.ViewModel.ConfigureFormFields(true);
                }
            }
        }
    }
}
