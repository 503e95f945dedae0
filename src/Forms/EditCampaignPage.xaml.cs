/*
 * Edits a campaign through an EditCampaignViewModel by wiring a segmented control, a
 * checkbox-driven upline panel and a grouped video list to it. The selected segment decides which
 * view-model collection the list binds to: "TopVideosExpandedGroup" for segment 0 and
 * "FavoritesVideosExpandedGroup" for any other. Both the segment handler and OnAppearing apply
 * that same choice. Tapping a video toggles its IsSelected flag, and tapping a group header or
 * expand button passes the group to UpdateVideoGroupContent. OnAppearing also hands the upline
 * view's view model to the page's view model and adds a save toolbar button for existing
 * campaigns.
 */
using System;
using Plugin.Segmented.Event;
using ZalveTo.Recruitment.ViewModels.Crm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.Core.Domain;
using QUABETO.Recruitment.Core.Helpers.UI;
using ZalveTo.Recruitment.ViewModels.Application;

namespace ZalveTo.Recruitment.Forms
{
	public partial class EditCampaignPage : TNContentPage
	{
		/// <summary>
		/// Set once the save toolbar item is added, so later OnAppearing calls do not add a second
		/// one.
		/// </summary>
		private bool _saveItemAdded;

		public EditCampaignPage ()
		{
			InitializeComponent ();

			SegVideos.OnSegmentSelected += SegVideos_OnSegmentSelected;
			ChkApplyFromCampaign.CheckedChange += ChkApplyFromCampaign_CheckedChange;
			// OnAppearing later copies this same instance into ViewModel.UplineViewModel.
			UplineView.BindingContext = new UplineViewModel ();

			TabMenuPage.SetHasTabbar (this, false);
		}

		void SegVideos_OnSegmentSelected (object sender, SegmentSelectEventArgs e)
		{
			ViewModel.VideosSelected = SegVideos.SelectedSegment;
			if (SegVideos.SelectedSegment == 0) {
				lvGroupedVideos.SetBinding (ListView.ItemsSourceProperty, new Binding ("TopVideosExpandedGroup"));
			} else {
				lvGroupedVideos.SetBinding (ListView.ItemsSourceProperty, new Binding ("FavoritesVideosExpandedGroup"));
			}
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// A non-empty host name means the campaign already has upline data, so the panel opens
			// straight at full height, without the animation the checkbox handler uses.
			if (!string.IsNullOrEmpty (ViewModel.Campaign.HostName)) {
				ChkApplyFromCampaign.IsChecked = true;
				UplineView.HeightRequest = 280;
				UplineView.IsVisible = true;
			}

			ViewModel.UplineViewModel = UplineView.BindingContext as UplineViewModel;
			Header.BindingContext = BindingContext;
			lvGroupedVideos.SetBinding (ListView.ItemsSourceProperty, new Binding (SegVideos.SelectedSegment == 0 ? "TopVideosExpandedGroup" : "FavoritesVideosExpandedGroup"));

			// This is subscribed on each appearance and removed in OnDisappearing, so it is
			// attached only while the page is shown.
			lvGroupedVideos.ItemSelected += LvVideos_ItemSelected;

			// Only campaigns that are not new get the save button.
			if (!_saveItemAdded && ViewModel != null && !ViewModel.IsNew) {
				ToolbarItems.Add (new ToolbarItem ("save", "ico_done_white.png", () => {
					ViewModel?.SaveCommand.Execute (null);
				}, ToolbarItemOrder.Primary));

				_saveItemAdded = true;
			}
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();

			lvGroupedVideos.ItemSelected -= LvVideos_ItemSelected;
		}

		public EditCampaignViewModel ViewModel => base.ViewModel as EditCampaignViewModel;

		void Icon_Tapped (object sender, System.EventArgs e)
		{
			DisplayAlert ("From Name", "This value will display as the name of the person sending the campaign on the campaign landing page. If left empty it will default to the name the account was registered under.", "Ok");
		}

		void SegVideosValueChanged (object sender, System.EventArgs e)
		{
		}

		void ChkApplyFromCampaign_CheckedChange (object sender, EventArgs e)
		{
			if (ChkApplyFromCampaign.IsChecked) {
				UplineView.IsVisible = true;
				// The panel is made visible first so that its growth can be seen. HeightRequest
				// animates from the current height to 280 over 300 ms at 16 ms per frame, and a
				// fresh Guid name keeps each run distinct.
				new Animation (d => UplineView.HeightRequest = d, UplineView.Height, 280).Commit (UplineView, Guid.NewGuid ().ToString (), 16, 300, finished: (arg1, arg2) => { });
			} else {
				// On collapse, the panel is hidden only in the finished callback, after the height
				// reaches 0.
				new Animation (d => UplineView.HeightRequest = d, UplineView.Height, 0).Commit (UplineView, Guid.NewGuid ().ToString (), 16, 300, finished: (arg1, arg2) => UplineView.IsVisible = false);
			}
		}

		void LvVideos_ItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
				return;

			var video = e.SelectedItem as CampaignVideo;
			if (video == null)
				return;

			video.IsSelected = !video.IsSelected;

			// Clearing the selection lets the same row be tapped again to toggle it back. The null
			// check above ignores the event this assignment raises.
			lvGroupedVideos.SelectedItem = null;
		}

		void HeaderGroup_Tapped (object sender, EventArgs e)
		{
			// The group comes from the tap gesture's command parameter; any other argument type is
			// ignored.
			var eventArgs = e as TappedEventArgs;
			if (eventArgs != null) {
				var group = eventArgs.Parameter as CampaignGroup;
				if (group != null)
					ViewModel.UpdateVideoGroupContent (group);
			}
		}

		void ExpandSection_Clicked (object sender, EventArgs e)
		{
			var group = ((Button)sender).CommandParameter as CampaignGroup;
			if (group != null)
				ViewModel.UpdateVideoGroupContent (group);
		}
	}
}
