/*
 * Edits a contact through EditContactViewModel using the table cells in SectionDefault. Completing
 * an entry cell moves focus to the next cell if that cell is an entry cell, and completing the
 * last cell runs validation instead. A toolbar button runs SaveCommand.
 */
using System;
using ZalveTo.Recruitment.ViewModels.Crm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    public partial class EditContactPage : TNContentPage
	{
        public EditContactViewModel ViewModel => (EditContactViewModel)base.ViewModel;

        public EditContactPage ()
		{
			InitializeComponent ();

            // Handlers are attached once, to the cells that exist after InitializeComponent.
            foreach (var cell in SectionDefault)
            {
                if (cell is TNEntryCell)
                {
                    (cell as TNEntryCell).Completed += CellCompleted;
                }

                if (cell is TNPickerCell)
                {
                    (cell as TNPickerCell).PropertyChanged += Handle_PropertyChanged;
                }

            }


            ToolbarItems.Add(new ToolbarItem("save", "ico_done_white.png", () => {
                ViewModel.SaveCommand.Execute(null);
            }, ToolbarItemOrder.Primary));

        }

        private void CellCompleted(object sender, EventArgs e)
        {
            var cell = sender as ViewCell;
            // For example, with 5 cells, completing index 2 focuses index 3 if it is an entry
            // cell; completing index 4 validates. If the next cell is not an entry cell, nothing
            // happens.
            var index = SectionDefault.IndexOf(cell);
            if (index < SectionDefault.Count-1)
            {
                index++;
                if (SectionDefault[index] is TNEntryCell)
                {
                    (SectionDefault[index] as TNEntryCell).Focus();
                }
            }
            else
            {
                ViewModel.ValidateAndShowErrors();
            }
        }


        void Handle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }
    }
}
