/*
 * Holds the display state for one expandable menu row: a header item whose title is shown, a list
 * of child navigation items, an icon, a colour, a rotation and some flags. Most properties notify
 * through the inherited SetProperty. NavigationItemList and IsExpanded instead notify through the
 * inherited OnPropertyChanged, on every assignment. Assigning child items always swaps the icon
 * from the right chevron to the down chevron.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class CollapsingCellItem : BaseViewModel
    {
        private bool _isQuote;
        List<NavigationItem> _navigationItemList;
        private int _rotation;
        bool _isExpanded;
        bool _isVideo;
        private string _videoDescription = "";

        public bool IsQuote
        {
            get { return _isQuote; }
            set
            {
                SetProperty(ref _isQuote, value);
            }
        }

        /// <summary>
        /// Defaults to true for every new item.
        /// </summary>
        private bool _isCollapsing = true;
        public bool IsCollapsing
        {
            get { return _isCollapsing; }
            set
            {
                SetProperty(ref _isCollapsing, value);
            }
        }

        private Color _backgroundColor = Color.White;
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                SetProperty(ref _backgroundColor, value);
            }
        }

        public object ItemSource { get; set; }
        public NavigationItem Header { get; set; }
        /// <summary>
        /// Read-only and derived from Header, returning an empty string when Header is null; since
        /// Header is an auto-property, replacing it raises no notification for Title.
        /// </summary>
        public string Title {
            get
            {
                if (Header != null)
                    return Header.Title;

                return "";
            }
        }
        public TabbedViewModelType ViewModel { get; set; }

        /// <summary>
        /// Every item starts with the right chevron until NavigationItemList is assigned.
        /// </summary>
        private ImageSource _icon = ImageSource.FromFile("chevronright.png");
        public ImageSource Icon
        {
            get { return _icon; }
            set
            {
                SetProperty(ref _icon, value);
            }
        }
        public List<NavigationItem> NavigationItemList
        {
            get
            {
                return _navigationItemList;
            }
            // Any assignment, including null or the same list, sets the down chevron, and nothing
            // here restores the right chevron. The icon change is raised before the list change.
            set
            {
                _navigationItemList = value;
                Icon = ImageSource.FromFile("chevrondown.png");
                OnPropertyChanged("NavigationItemList");
            }
        }

        public int Rotation
        {
            get { return _rotation; }
            set { SetProperty(ref _rotation, value); }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            // Raises a notification on every assignment, even when the value is unchanged.
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsVideo
        {
            get
            {
                return _isVideo;
            }
            set
            {
                SetProperty(ref _isVideo, value);
            }
        }

        public string VideoDescription
        {
            get
            {
                return _videoDescription;
            }
            set
            {
                SetProperty(ref _videoDescription, value);
            }
        }


    }
}
