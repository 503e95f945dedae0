/*
 * Personal-details form in which completing an entry cell moves focus to the next cell of
 * SectionDefault, and completing the last cell runs validation on the view model. The constructor
 * attaches the Completed handler only after InitializeComponent, because SectionDefault and its
 * cells come from the loaded markup.
 */
using Ninject;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Application;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Application
{
    public partial class PersonalView : TNContentView
    {

        public PersonalViewModel ViewModel
        {
            get => (PersonalViewModel)base.ViewModel;
        }


        public PersonalView()
        {
            InitializeComponent();


            foreach (var cell in SectionDefault)
            {
                if (cell is TNEntryCell)
                {
                    var entry = cell as TNEntryCell;
                    entry.Completed += Cell_Completed;
                }
            }
        }

        private void Cell_Completed(object sender, EventArgs e)
        {
            ViewCell cell = sender as ViewCell;
            int index = SectionDefault.IndexOf(cell);

            // If the next cell is not a TNEntryCell, focus stays where it is. Only the last cell
            // in the section triggers validation.
            if (index < SectionDefault.Count - 1)
            {
                index++;

                if (SectionDefault[index] is TNEntryCell)
                    ((SectionDefault[index] as TNEntryCell)).Focus();

            }
            else
            {
                this.ViewModel.ValidateAndShowErrors();
            }
        }

        /// <summary>
        /// This overrides with an empty body and does not call the base, so this view takes no
        /// action on validation results.
        /// </summary>
        protected override void ViewModel_Validated(object sender, IList<ValidationResult> results)
        {
        }
    }
}
