/*
 * Keeps a picker of center ids in step with the point count view model: a new center list refills
 * it, a new selected index moves it, and a user pick sends the index to the view model's command.
 */
using System;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointCountPage : TNContentPage
    {
        public PointCountViewModel ViewModel => base.ViewModel as PointCountViewModel;

        public PointCountPage()
        {
            InitializeComponent();

            BtnPicker.Clicked += BtnPicker_Clicked;
        }

        protected override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.Centers))
            {
                if (this.BCPicker.Items != null)
                {
                    // The index is reset before clearing so no selection points at a removed item;
                    // the -1 this produces is ignored by BCPicker_SelectedIndexChanged.
                    this.BCPicker.SelectedIndex = -1;
                    this.BCPicker.Items.Clear();
                }

                foreach (var center in ViewModel.Centers)
                {
                    this.BCPicker.Items.Add(center.CenterId);
                }
            }
            else if (e.PropertyName == nameof(ViewModel.SelectedCenterIndex))
            {
                this.BCPicker.SelectedIndex = ViewModel.SelectedCenterIndex;
            }
        }

        private void BCPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.BCPicker.SelectedIndex == -1)
                return;

            this.ViewModel.CenterItemChangedCommand.Execute(this.BCPicker.SelectedIndex);
        }

        private void BtnPicker_Clicked(object sender, EventArgs e)
        {

            // Focusing the picker opens its list, so the button acts as the picker's trigger.
            BCPicker.Focus();
        }
    }
}
