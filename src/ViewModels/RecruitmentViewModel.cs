/*
 * Shows one level of a recruitment video menu. RootItem, taken from InputArgs, supplies the title
 * and the child entries, and each entry becomes a VideoMenuItem row. Rows are built only on the
 * first appearance because MenuRows persists between appearances, and rebuilding would duplicate
 * them. Each row's command opens the entry's video modally, and GoToRecruitmentPage pushes a new
 * instance for a nested menu level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class RecruitmentViewModel : BaseViewModel
    {
        bool _isFirstRun = true;

        /// <summary>
        /// Assigned once in the constructor. Views see rows through the collection's own add
        /// notifications.
        /// </summary>
        public ObservableCollection<VideoMenuItem> MenuRows;
        public RecruitmentViewModel()
        {
            MenuRows = new ObservableCollection<VideoMenuItem>();
        }

        public MenuElement RootItem
        {
            get
            {
                // If the key is missing, an ArgumentException naming "RootItem" is thrown, so
                // navigation to this view model must supply it.
                if (InputArgs.ContainsKey("RootItem"))
                    return (MenuElement)InputArgs["RootItem"];
                else throw new ArgumentException("RootItem");
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            Title = RootItem.MenuItem;

            // The _isFirstRun guard stops returning to this page from adding the same rows a
            // second time.
            if (_isFirstRun)
            {
                IsBusy = true;
                RootItem.Items.ForEach(item =>
                {
                    // IsRoot is true only when the entry has child items; null Items counts as
                    // none.
                    var row = new VideoMenuItem
                    {
                        Title = item.MenuItem,
                        BackgroundColor = Color.White,
                        IsVideo = item.IsVideo,
                        IsRoot = item.Items?.Count > 0,
                        VideoDescription = item.MenuItem,
                        VideoSource = item.VideoUrl,
                        VideoThumbNail = item.MenuThumbNail,
                        MenuItem = item,
                        GoToVideoCommand = new Command<MenuElement>(GoToVideoPage)
                        
                    };
                    MenuRows.Add(row);
                });
                IsBusy = false;

            }
            _isFirstRun = false;
        }

        public void GoToRecruitmentPage(MenuElement rootItem)
        {
            // The title is cleared before navigating, and OnViewAppearing sets it again from
            // RootItem when this page reappears.
            Title = string.Empty;

            var args = new Dictionary<string, object>();
            args["RootItem"] = rootItem;
            NavigateTo<RecruitmentViewModel>(args);
        }

        private void GoToVideoPage(MenuElement menuItem)
        {
            Title = string.Empty;

            // Menu entry fields are copied into a VideoElement, which the video page receives
            // under "VideoItem".
            var item = new VideoElement
            {
                BaseUrl = menuItem.MenuUrl,
                VideoUrl = menuItem.VideoUrl,
                VideoThumbNail = menuItem.MenuThumbNail,
                VideoTitle = menuItem.MenuItem
            };

            var args = new Dictionary<string, object>();
            args["VideoItem"] = item;
            NavigateModalTo<VideoViewModel>(args);
        }
    }
}
