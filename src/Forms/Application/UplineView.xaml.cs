/*
 * Code-behind for a content view bound to an UplineViewModel; the constructor builds the layout
 * from its markup.
 */
using System.Collections.Generic;
using ZalveTo.Recruitment.ViewModels.Application;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZalveTo.Recruitment.Forms.Application
{
    public partial class UplineView : TNContentView
    {
        /// <summary>
        /// Reads the base view model through a cast, so a view model of any other type throws
        /// InvalidCastException here.
        /// </summary>
        public new UplineViewModel ViewModel { get => (UplineViewModel)base.ViewModel; }

        public UplineView()
        {
            InitializeComponent();
        }

        private void Cell_Completed(object sender, System.EventArgs e)
        { 
        }

        protected override void ViewModel_Validated(object sender, IList<ViewModels.ValidationResult> results)
        { 
        }
    }
}
