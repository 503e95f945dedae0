/*
 * Watches the view model's property changes to toggle the empty-list label and, once loading ends,
 * switches off the loading dialog and reveals the FAQ list.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
	/// <summary>
	/// Page for a list of FAQ's 
	/// </summary>
	public partial class FAQsPage : TNContentPage
	{
		public FAQsPage()
		{
			InitializeComponent();
		}

		protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var viewModel = (FAQsViewModel)ViewModel;

			switch (e.PropertyName)
			{
				case nameof(FAQsViewModel.ShowEmptyMessage):
					LblEmptyMessage.IsVisible = viewModel.ShowEmptyMessage;
					break;
				case nameof(FAQsViewModel.IsBusy):
					// Only the change to not busy acts here; turning busy again leaves the list
					// visible.
					if (!viewModel.IsBusy)
					{
						UseLoadingDialog = false;
						FaqListView.IsVisible = true;
					}
					break;
			}
		}
	}
}
