/*
 * Shows one campaign's details: it creates its own CampaignDetailsViewModel as binding context and
 * adds edit and delete toolbar buttons that run that model's commands. It also hides the tab bar
 * and attaches a sortable effect to VideoList. On Android, every appearance after the first asks
 * the view model to refresh.
 */
using ZalveTo.Recruitment.Core;
using QUABETO.Recruitment.Core.Effects.Sorting;
using ZalveTo.Recruitment.ViewModels.Crm;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
	public partial class CampaignDetailsPage : TNContentPage
	{

		#region Public Properties

		/// <summary>
		/// Uses an `as` cast, so this is null when the binding context is not a
		/// CampaignDetailsViewModel; the toolbar lambdas guard against that with `?.`.
		/// </summary>
		public new CampaignDetailsViewModel ViewModel
		{
			get
			{
				return base.ViewModel as CampaignDetailsViewModel;
			}
		}

		#endregion

		#region Constructors

		public CampaignDetailsPage()
		{
			InitializeComponent();

			ToolbarItems.Add(new ToolbarItem(
				"edit",
				"ico_edit_white.png",
				() =>
				{
					ViewModel?.EditCommand.Execute(null);
				},
				ToolbarItemOrder.Primary));

			ToolbarItems.Add(new ToolbarItem(
				"delete",
				"ico_delete_white.png",
				() =>
				{
					ViewModel?.DeleteCommand.Execute(null);
				},
				ToolbarItemOrder.Primary));

			TabMenuPage.SetHasTabbar(this, false);

			BindingContext = new CampaignDetailsViewModel();

			SortableBehavior.AttachSortableEffect(VideoList);

		}

		bool _fistTime = true;
		/// <summary>
		/// _fistTime is cleared only after the check, so the first appearance never calls
		/// OnViewAppearing. Later appearances call it only on Android.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			if(!_fistTime && Device.RuntimePlatform == Device.Android)
			{
				ViewModel.OnViewAppearing();
			}

			_fistTime = false;
		}

		#endregion
	}
}
