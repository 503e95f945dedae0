/*
 * Lets the user pick favourite campaign videos through FavoritesVideoViewModel. Tapping a video
 * toggles its IsSelected flag. Tapping a group header or expand button passes the group to
 * UpdateVideoGroupContent. The toolbar button runs SaveCommand, and the tab bar is hidden.
 */
using System;
using ZalveTo.Recruitment.ViewModels.Crm;
using QUABETO.Recruitment.Core.Helpers.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.Core.Domain;


namespace ZalveTo.Recruitment.Forms
{
	public partial class FavoritesVideoPage : TNContentPage
	{
        public FavoritesVideoViewModel ViewModel => (FavoritesVideoViewModel)base.ViewModel;

        public FavoritesVideoPage ()
		{
			InitializeComponent ();

            // Subscribed once in the constructor, so the handler stays attached for the page's
            // lifetime.
            VideoList.ItemSelected += LvVideos_ItemSelected;

            ToolbarItems.Add(new ToolbarItem("save", "ico_done_white.png", () => {
                ViewModel.SaveCommand.Execute(null);
            }, ToolbarItemOrder.Primary));

            TabMenuPage.SetHasTabbar(this, false);
        }

        void LvVideos_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
			if (e.SelectedItem == null)
				return;

			var video = e.SelectedItem as CampaignVideo;
			if (video == null)
				return;

			video.IsSelected = !video.IsSelected;

			// Resetting the selection lets the same row be toggled again; the event this raises
			// has a null item and returns early.
			VideoList.SelectedItem = null;
        }

		void ExpandSection_Clicked (object sender, EventArgs e)
		{
			// The expand button carries its group as CommandParameter; anything that is not a
			// CampaignGroup is ignored.
			var group = ((Button)sender).CommandParameter as CampaignGroup;
			if (group != null)
				ViewModel.UpdateVideoGroupContent (group);
			
		}

		void HeaderGroup_Tapped (object sender, EventArgs e)
		{
			var eventArgs = e as TappedEventArgs;
			if (eventArgs != null) {
				var group = eventArgs.Parameter as CampaignGroup;
				if (group != null)
					ViewModel.UpdateVideoGroupContent (group);
			}
		}
	}
}
