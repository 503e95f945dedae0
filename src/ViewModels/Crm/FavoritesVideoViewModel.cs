/*
 * Lets the user choose favorite campaign videos for a contact type, shown in collapsible groups.
 * OnViewAppearing loads the videos from the campaign service on the main thread, preselects the
 * current favorites, groups the videos and expands each group that holds a selected one.
 * FavoritesVideosExpandedGroup is the derived collection built from FavoritesVideosGroup and is
 * rebuilt whenever expansion changes. SaveCommand gathers the selected video ids from all groups
 * and sends them to the service, going back on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using QUABETO.Recruitment.Core.Helpers.UI;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
public class FavoritesVideoViewModel : BaseViewModel
    {
        private ICampaignService _campaignService;
        /// <summary>
        /// The raw list from the service; FavoritesVideosGroup is built from it, and saving reads
        /// the selection back from the groups.
        /// </summary>
        public List<CampaignVideo> Videos { get; set; }

        private ObservableCollection<CampaignGroup> _favoritesVideosGroup;
        public ObservableCollection<CampaignGroup> FavoritesVideosGroup
        {
            get => _favoritesVideosGroup;
            set
            {
                _favoritesVideosGroup = value;
                // Raises PropertyChanged by hand, so replacing the whole collection updates
                // bindings; changes inside the collection are not announced by this setter.
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(@"FavoritesVideosGroup"));
            }
        }

        private ObservableCollection<CampaignGroup> _favoritesVideosExpandedGroup;
        public ObservableCollection<CampaignGroup> FavoritesVideosExpandedGroup
        {
            get => _favoritesVideosExpandedGroup;
            set
            {
                _favoritesVideosExpandedGroup = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(@"FavoritesVideosExpandedGroup"));
            }
        }
        /// <summary>
        /// Throws when no "ContactType" was passed, with a message that names the property
        /// CrmContactType rather than the key.
        /// </summary>
        public ContactType CrmContactType
        {
            get
            {
                if (InputArgs.ContainsKey("ContactType"))
                    return (ContactType)InputArgs["ContactType"];
                else throw new ArgumentException("CrmContactType");
            }
        }
        private Command _saveCommand;

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new Command(async () => await SaveFavorites());
                return _saveCommand;
            }
        }

        public FavoritesVideoViewModel()
        {
            _campaignService = IOC.Get<ICampaignService>();
            Videos = new List<CampaignVideo>();
            FavoritesVideosGroup = new ObservableCollection<CampaignGroup>();
            FavoritesVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
        }

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            Title = "Edit Favorite Videos";
            try
            {
                // The load and all collection updates run inside one main-thread call; an
                // exception thrown there comes back through the await to the catch below, which
                // clears IsBusy.
                await Device.InvokeOnMainThreadAsync(async () =>
               {
                   IsBusy = true;
                   var data = await _campaignService.GetCampaignVideos((int)CrmContactType);
                   // A video starts out selected exactly when it is already a favorite, so saving
                   // with no changes sends the current favorites again.
                   data.ForEach(v => v.IsSelected = v.Favorite);
                   Videos = data;
                   FavoritesVideosExpandedGroup.Clear();
                   FavoritesVideosGroup = Core.Utils.GetGroups(Videos, true);
                   // Groups start open only if they contain a selected video: a group of three
                   // videos with one favorite is expanded, and a group with none stays collapsed.
                   foreach (var group in FavoritesVideosGroup)
                       group.Expanded = group.Any(a => a.IsSelected);
                   FavoritesVideosExpandedGroup = Core.Utils.GetExpandedGroups(FavoritesVideosGroup);
                   IsBusy = false;
               });
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, e);
            }
        }

        /// <summary>
        /// Finds the stored group by GroupId, sets its Expanded to the opposite of the passed
        /// group's flag, then rebuilds the expanded collection. Assigning an empty collection first
        /// raises one extra change notification before the rebuilt one.
        /// </summary>
        public void UpdateVideoGroupContent(CampaignGroup group)
        {
            var groupResult = FavoritesVideosGroup.FirstOrDefault(a => a.GroupId == group.GroupId);
            groupResult.Expanded = !group.Expanded;
            FavoritesVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
            FavoritesVideosExpandedGroup = Core.Utils.GetExpandedGroups(FavoritesVideosGroup);
        }
        private async Task SaveFavorites()
        {
            var videoIDs = new List<int>();
            foreach (var group in FavoritesVideosGroup)
            {
                var result = group.Where(a => a.IsSelected).Select(b => b.VideoId).ToList();
                videoIDs.AddRange(result);
            }
            // An empty selection is refused with an alert before any service call, so this page
            // can never save zero favorites.
            if(videoIDs.Count == 0)
            {
                Dialogs.Alert("At least one video must be selected.", "Error", "Ok");
                return;
            }
            try
            {
                IsBusy = true;
                var ids = new List<CampaignFavorites>();
                // Each id is wrapped in a CampaignFavorites that has only videoID set.
                videoIDs.ForEach(i => ids.Add(new CampaignFavorites()
                {
                    videoID = i
                }));
                var result = await _campaignService.SaveCampaignFavorites(ids);
                IsBusy = false;
                // A false result keeps the page open and shows a toast; only a successful save
                // goes back.
                if (result)
                    NavigateBack();
                else
                    Dialogs.Toast(new Acr.UserDialogs.ToastConfig("Cannot save campaign favorites.")
                    .SetDuration(TimeSpan.FromSeconds(DefaultToastDuration)));
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, e);
                Dialogs.Toast(new Acr.UserDialogs.ToastConfig("Cannot add new campign")
                .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }
    }
}
