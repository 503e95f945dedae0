/*
 * Drives a page that creates a new campaign or edits an existing one for a CRM contact, taking its
 * inputs from the InputArgs keys "Campaign", "ContactType" and "Contact". On appearing, it decides
 * between new and existing from the campaign id, loads the video list for the contact type and
 * builds grouped collections of top and favorite videos; when editing, the campaign's own videos
 * are marked as selected. Form fields and UplineViewModel collect the name, sender name and
 * sponsor or host data. The save and add commands validate these, call the campaign service and
 * navigate to the details page, and the text and email commands send the contact a message
 * containing the campaign URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels.Application;
using QUABETO.Recruitment.Core.Helpers.UI;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
    public class EditCampaignViewModel: BaseViewModel
    {
        /// <summary>
        /// Shown by both SaveCampaign and AddCampaign when the guidebook is off, the upline option
        /// is off and no video is selected.
        /// </summary>
        const string SelectionWarning = "At least one video must be selected";
        ICampaignService _campaignService;
        IMessagingHelper _messagingHelper;

        Field<string> _name;
        Field<string> _fromName;
        int _videosSelected;
        bool _isNew;
        bool _includeSavingGuidebook;
        bool _applyFromCampaign;
        bool _isSaved;
        bool _sendSMSAndEmailEnabled; 
#pragma warning disable S3434 //Object fields should not be initialized to their default values
        /// <summary>
        /// Holds the full video list from the last load and stays null until a load returns; both
        /// save paths treat null as "no videos selected".
        /// </summary>
        List<CampaignVideo> _videos = null;
#pragma warning restore S3434 //Object fields should not be initialized to their default values


        ObservableCollection<CampaignGroup> _topVideosGroup;
        ObservableCollection<CampaignGroup> _topVideosExpandedGroup;

        ObservableCollection<CampaignGroup> _favoritesVideosGroup;
        ObservableCollection<CampaignGroup> _favoritesVideosExpandedGroup;

        Command _saveCommand;
        Command _editFavoritesCommand;
        Command _addCommand;
        Command _sendTextMessage;
        Command _sendEmailCommand;


        public EditCampaignViewModel()
        {
            _campaignService = IOC.Get<ICampaignService>();
            _messagingHelper = IOC.Get<IMessagingHelper>();
            TopVideosGroup = new ObservableCollection<CampaignGroup>();
            TopVideosExpandedGroup = new ObservableCollection<CampaignGroup>();

            FavoritesVideosGroup = new ObservableCollection<CampaignGroup>();
            FavoritesVideosExpandedGroup = new ObservableCollection<CampaignGroup>();

            // The campaign name must be present and between 2 and 50 characters; FromName has no
            // rules, and Form holds both so that one Validate call checks them together.
            Name = new Field<string> { Title = "Campaign Name", Rules = Rules.Create().Required().Between(2, 50), Value = string.Empty };
            FromName = new Field<string> { Title = "From Name", Value = string.Empty };
            Form = new Form { Fields = new List<Field> { Name, FromName } };
        }

        public Form Form { get; set; }
        public UplineViewModel UplineViewModel { get; set; }

        public Field<string> Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public Field<string> FromName
        {
            get { return _fromName; }
            set { SetProperty(ref _fromName, value); }
        }

        /// <summary>
        /// Picks which groups UpdateVideoGroupContent toggles: 0 means the top-video groups, and
        /// any other value means the favorites groups.
        /// </summary>
        public int VideosSelected 
        {
            get { return _videosSelected; }
            set { SetProperty(ref _videosSelected, value); }
        }
        public bool IsNew { 
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }
        public bool IncludeSavingGuidebook { 
            get { return _includeSavingGuidebook; }
            set { SetProperty(ref _includeSavingGuidebook, value); }
        }
        public bool ApplyFromCampaign { 
            get { return _applyFromCampaign; }
            set { SetProperty(ref _applyFromCampaign, value); }
        }

        public bool IsSaved
        {
            get { return _isSaved; }
            set { SetProperty(ref _isSaved, value); }
        }
        public bool SendSMSAndEmailEnabled {
            get { return _sendSMSAndEmailEnabled; }
            set { SetProperty(ref _sendSMSAndEmailEnabled, value); }
        }

        /// <summary>
        /// Returns the object stored in InputArgs, so SaveCampaign and AddCampaign write straight
        /// into the caller's campaign, and the details page receives that same object; throws
        /// ArgumentException if the key is missing.
        /// </summary>
        public Campaign Campaign
        {
            get
            {
                if (InputArgs.ContainsKey("Campaign")) {
                    return ((Campaign)InputArgs["Campaign"]);
                } else {
                    throw new ArgumentException("Campaign");
                }
            }
        }

        /// <summary>
        /// Required by both video loads, which pass it as an int, and forwarded on every
        /// navigation; throws ArgumentException if the key is missing.
        /// </summary>
        public ContactType CrmContactType
        {
            get
            {
                if (InputArgs.ContainsKey("ContactType")) {
                    return ((ContactType)InputArgs["ContactType"]);
                } else {
                    throw new ArgumentException("CrmContactType");
                }
            }
        }

        /// <summary>
        /// Supplies the first name, phone and email used by the messaging commands; throws
        /// ArgumentException if the key is missing.
        /// </summary>
        public Contact CrmContact
        {
            get
            {
                if (InputArgs.ContainsKey("Contact")) {
                    return ((Contact)InputArgs["Contact"]);
                } else {
                    throw new ArgumentException("CrmContact");
                }
            }
        }

        public ObservableCollection<CampaignGroup> TopVideosGroup
        {
            set
            {
                _topVideosGroup = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TopVideosGroup"));
            }
            get
            {
                return _topVideosGroup;
            }
        }

        public ObservableCollection<CampaignGroup> TopVideosExpandedGroup
        {
            set
            {
                _topVideosExpandedGroup = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TopVideosExpandedGroup"));
            }
            get
            {
                return _topVideosExpandedGroup;
            }
        }

        public ObservableCollection<CampaignGroup> FavoritesVideosGroup
        {
            set
            {
                _favoritesVideosGroup = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FavoritesVideosGroup"));
            }
            get
            {
                return _favoritesVideosGroup;
            }
        }

        public ObservableCollection<CampaignGroup> FavoritesVideosExpandedGroup
        {
            set
            {
                _favoritesVideosExpandedGroup = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FavoritesVideosExpandedGroup"));
            }
            get
            {
                return _favoritesVideosExpandedGroup;
            }
        }

        /// <summary>
        /// Runs every time the view appears, so the video lists and field values are reloaded from
        /// Campaign on each appearance.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            // A campaign id equal to Consts.DefaultId marks a campaign that has not been stored
            // yet.
            IsNew = Campaign.CampaignId == Consts.DefaultId;
            Title = IsNew ? "New Campaign" : "Edit";

            if (IsNew) {
                await LoadVideosForNewCampaign();
                // The logged-in user's name is only a default for new campaigns; the FromName
                // check below replaces it whenever the campaign already has a non-empty sender
                // name.
                FromName.Value = AuthenticationService.GetLoggedInUser().FullName;
            } else if (Campaign.CampaignVideos != null) {
                IsSaved = true;
                await LoadVideosForCampaign();
            }

            // Because IsSaved only becomes true for existing campaigns in this method, the value
            // is false on appearing for an existing one (IsNew is false) and also false for a new
            // one until a save or add succeeds. Sending is therefore enabled only after this page
            // stores a new campaign.
            SendSMSAndEmailEnabled = IsNew && IsSaved;
            Name.Value = Campaign.CampaignName;

            if (!String.IsNullOrEmpty(Campaign.FromName)) {
                FromName.Value = Campaign.FromName;
            }

            if (!IsNew ) {
                // The upline option counts as on when the stored campaign has a host name;
                // SaveCampaign clears HostName when the option is off, so the next load shows it
                // off.
                ApplyFromCampaign = !String.IsNullOrEmpty(Campaign.HostName);
                IncludeSavingGuidebook = Campaign.SavingsGuide;
                UplineViewModel.PlacementName.Value = Campaign.SponsorName;
                UplineViewModel.PlacementSSN.Value = Campaign.SponsorSSNOrIDEnc;
                UplineViewModel.HostName.Value = Campaign.HostName;
                UplineViewModel.HostSSN.Value = Campaign.HostSSNOrIDEnc;
                // Converts the boolean into the 1/0 value the upline field uses; the save paths
                // turn it back with "== 1", so true becomes 1 and then true again.
                UplineViewModel.PlacementLeft.Value = Campaign.SponsorLR? 1 : 0;
            }
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null) {
                    _saveCommand = new Command(async () => {
                        await SaveCampaign();
                    });
                }

                return _saveCommand;
            }
        }

        public ICommand EditFavoritesCommand
        {
            get
            {
                if (_editFavoritesCommand == null) {
                    _editFavoritesCommand = new Command(() => {
                        EditFavorites();
                    });
                }
                return _editFavoritesCommand;
            }
        }

        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null) {
                    _addCommand = new Command(async () => {
                        await AddCampaign();
                    });
                }
                return _addCommand;
            }
        }

        public ICommand SendTxtMsgCommand
        {
            get
            {
                if (_sendTextMessage == null) {
                    _sendTextMessage = new Command(() => {
                        SendTextMessage();
                    });
                }
                return _sendTextMessage;
            }
        }

        public ICommand SendEmailCommand
        {
            get
            {
                if (_sendEmailCommand == null) {
                    _sendEmailCommand = new Command(() => {
                        SendEmail();
                    });
                }
                return _sendEmailCommand;
            }
        }   

        /// <summary>
        /// Finds the stored group with the same GroupId and sets its Expanded flag to the opposite
        /// of the passed group's flag. It then rebuilds the expanded list for the matching tab. The
        /// expanded property is assigned twice, first with an empty collection, so PropertyChanged
        /// fires twice.
        /// </summary>
        public void UpdateVideoGroupContent(CampaignGroup group)
        {
            if (VideosSelected == 0) {
                var groupToUpdate = TopVideosGroup.FirstOrDefault(a => a.GroupId == group.GroupId);
                groupToUpdate.Expanded = !group.Expanded;

                TopVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
                TopVideosExpandedGroup = Utils.GetExpandedGroups(TopVideosGroup);
            } else {
                var groupToUpdate = FavoritesVideosGroup.FirstOrDefault(a => a.GroupId == group.GroupId);
                groupToUpdate.Expanded = !group.Expanded;

                FavoritesVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
                FavoritesVideosExpandedGroup = Utils.GetExpandedGroups(FavoritesVideosGroup);
            }
        }


        /// <summary>
        /// Updates the existing campaign in place; AddCampaign handles new ones. Validation and the
        /// video check happen before IsBusy is set, so those early returns leave the busy state
        /// untouched.
        /// </summary>
        async Task SaveCampaign()
        {
            if (!ValidateAndShowErrors()) {
                return ;
            }


            var videos = new List<CampaignVideo>();

            // With _videos null, this adds nothing, and the check below then depends only on the
            // guidebook and upline options.
            videos.AddRange(_videos?.Where(v => v.IsSelected) ?? new List<CampaignVideo>());


            if (!IncludeSavingGuidebook && !ApplyFromCampaign && videos.Count == 0) {
                Dialogs.Alert(SelectionWarning, "Error", "Ok");
                return;
            }

            try {
                IsBusy = true;
                Campaign.CampaignName = Name.Value;
                Campaign.FromName = FromName.Value;
                // The video list is replaced, not merged, so videos that were deselected drop out
                // of the saved campaign.
                Campaign.CampaignVideos = new List<CampaignVideo>();
                Campaign.SavingsGuide = IncludeSavingGuidebook;

                if (ApplyFromCampaign) {
                    Campaign.SponsorName = UplineViewModel.PlacementName.Value;
                    Campaign.SponsorSSNOrIDEnc = UplineViewModel.PlacementSSN.Value; 
                    Campaign.HostName = UplineViewModel.HostName.Value;
                    Campaign.HostSSNOrIDEnc = UplineViewModel.HostSSN.Value;
                    Campaign.SponsorLR = (int)UplineViewModel.PlacementLeft.Value == 1;
                } else {
                    // Only the host name is cleared when the option is off; the sponsor fields
                    // keep their earlier values.
                    Campaign.HostName = "";
                }

                Campaign.CampaignVideos.AddRange(videos);

                // The service returns a pair: Item1 is the stored campaign, or null on failure,
                // and in that case Item2 carries the text shown in the toast.
                var response = await _campaignService.SaveCampaign(Campaign);

                if (response.Item1 != null) {
                    Campaign.CampaignURL = response.Item1.CampaignURL;
                    IsSaved = true; 
                    // IsNew is false for campaigns edited here, so this keeps sending disabled on
                    // this path.
                    SendSMSAndEmailEnabled = IsNew && IsSaved;   
                } else {
                    IsBusy = false;
                    Dialogs.Toast(new ToastConfig($"Cannot save this campaign: {response.Item2}")
                                  .SetDuration(TimeSpan.FromSeconds(6)));
                    return ;
                }

                Title = string.Empty;

                // IsUpdate tells the details page whether this was an edit; a value of true here
                // means an existing campaign was updated.
                NavigateTo<CampaignDetailsViewModel>(new Dictionary<string, object> {
                    { "Campaign", Campaign },
                    { "ContactType", CrmContactType },
                    { "Contact", CrmContact },
                    { "RemoveSource", true },
                    { "IsUpdate", !IsNew }
                });
            
                IsBusy = false;
            } catch (Exception ex) {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
                Dialogs.Toast(new ToastConfig("Cannot save campign.")
                .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// Checks the page's own fields first and stops at the first form that fails, so upline
        /// errors appear only after the name fields pass. The upline form is checked only when
        /// ApplyFromCampaign is on.
        /// </summary>
        bool ValidateAndShowErrors()
        {
            var results = Form.Validate();
            if (results.Count > 0) {
                SetValidationResults(results);
                return false;
            }

            if (ApplyFromCampaign) {
                var uplines = UplineViewModel.Form.Validate();
                if (uplines.Count > 0) {
                    SetValidationResults(uplines);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Nothing is selected for a new campaign; every video gets IsNew set to true before
        /// grouping. If the service returns null, the existing groups are left as they are.
        /// </summary>
        async Task LoadVideosForNewCampaign() {
            try {
                IsBusy = true;

                _videos = await _campaignService.GetCampaignVideos((int)CrmContactType);

                if (_videos != null) {

                    TopVideosExpandedGroup.Clear();
                    FavoritesVideosExpandedGroup.Clear();

                    _videos.ForEach(v => v.IsNew = IsNew);
                    // Each filtered list is grouped twice, with true and then with false as the
                    // second argument, to fill the plain and expanded collections.
                    TopVideosGroup = Utils.GetGroups(_videos.Where(v => v.TopVideo).ToList(), true);
                    TopVideosExpandedGroup = Utils.GetGroups(_videos.Where(v => v.TopVideo).ToList(), false);

                    FavoritesVideosGroup = Utils.GetGroups(_videos.Where(v => v.Favorite).ToList(), true);
                    FavoritesVideosExpandedGroup = Utils.GetGroups(_videos.Where(v => v.Favorite).ToList(), false);
                }

                IsBusy = false;
            } catch (Exception ex) {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }

        /// <summary>
        /// Marks videos that are already in the campaign, matched by VideoId, as selected and
        /// copies their TimeWatched. It then builds the same four collections as for a new
        /// campaign, but with the selected videos first.
        /// </summary>
        async Task LoadVideosForCampaign()
        {
            try {
                IsBusy = true;

                _videos = await _campaignService.GetCampaignVideos((int)CrmContactType);

                if (_videos != null) {
                    if (Campaign.CampaignVideos != null) {
                        _videos.ForEach(v => { 
                            var cv = Campaign.CampaignVideos.FirstOrDefault(ccv => ccv.VideoId == v.VideoId);
                            if (cv != null) {
                                v.IsSelected = true;
                                v.TimeWatched = cv.TimeWatched;
                            } 
                            // The watched fraction is scaled to a whole percentage by truncation,
                            // for example 0.456 gives (int)45.6 = 45, shown as "45%". Videos not
                            // in the campaign keep the TimeWatched value the service returned.
                            v.PercentageLabel = $"{(int)(v.TimeWatched*100)}%";
                            v.IsNew = IsNew;

                        } );
                    }

                    TopVideosExpandedGroup.Clear();
                    FavoritesVideosExpandedGroup.Clear();
                    // OrderByDescending on a bool puts true (selected) before false, and the sort
                    // is stable, so the service order is kept within each part.
                    TopVideosGroup = Utils.GetGroups(_videos.Where(v => v.TopVideo).OrderByDescending(v => v.IsSelected).ToList(), true);
                    TopVideosExpandedGroup = Utils.GetGroups(_videos.Where(v => v.TopVideo).OrderByDescending(v => v.IsSelected).ToList(), false);

                    FavoritesVideosGroup = Utils.GetGroups(_videos.Where(v => v.Favorite).OrderByDescending(v => v.IsSelected).ToList(), true);
                    FavoritesVideosExpandedGroup = Utils.GetGroups(_videos.Where(v => v.Favorite).OrderByDescending(v => v.IsSelected).ToList(), false);
                }

                IsBusy = false;
            } catch (Exception ex) {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }

        /// <summary>
        /// Passes only the contact type to the favorites page.
        /// </summary>
        void EditFavorites()
        {
            NavigateTo<FavoritesVideoViewModel>(new Dictionary<string, object>
                {
                    { "ContactType", CrmContactType }
                });
        }

        /// <summary>
        /// Creates a separate Campaign for the service with ContactId taken from the input
        /// campaign. On success, the returned id, name, videos, URL and sender name are copied back
        /// into the input campaign, so the details page shows the values the server stored.
        /// </summary>
        async Task AddCampaign() {
            
            if (!ValidateAndShowErrors()) {
                return ;
            }

            // Counts as the same selection rule as in SaveCampaign: a null video list is treated
            // as empty.
            var selectedVideos = _videos?.Where(v => v.IsSelected == true).ToList() ?? new List<CampaignVideo>();
            if (!IncludeSavingGuidebook && !ApplyFromCampaign  && selectedVideos.Count == 0) {
                Dialogs.Alert(SelectionWarning, "Error", "Ok");
                return;
            }

            try {
                IsBusy = true;
                var campaign = new Campaign {
                    CampaignName = Name.Value,
                    ContactId = Campaign.ContactId,
                    SavingsGuide = IncludeSavingGuidebook,
                    CampaignVideos = new List<CampaignVideo>(selectedVideos),
                    FromName = FromName.Value
                };

                // When the option is off, the new campaign leaves all sponsor and host fields at
                // their defaults.
                if (ApplyFromCampaign) {
                    campaign.SponsorName = UplineViewModel.PlacementName.Value;
                    campaign.SponsorSSNOrIDEnc = UplineViewModel.PlacementSSN.Value;
                    campaign.HostName = UplineViewModel.HostName.Value;
                    campaign.HostSSNOrIDEnc = UplineViewModel.HostSSN.Value;
                    campaign.SponsorLR = (int)UplineViewModel.PlacementLeft.Value == 1;
                }

                var response = await _campaignService.AddCampaign(campaign);
                if (response.Item1 != null) {
                    Campaign.CampaignId = response.Item1.CampaignId;
                    Campaign.CampaignName = response.Item1.CampaignName;
                    // The returned video list is copied into a new list instead of being shared
                    // with the response object.
                    Campaign.CampaignVideos = new List<CampaignVideo>(response.Item1.CampaignVideos);
                    Campaign.CampaignURL = response.Item1.CampaignURL;
                    Campaign.FromName = response.Item1.FromName;

                    IsSaved = true; 
                    // IsNew is true on this path, so a successful add turns sending on.
                    SendSMSAndEmailEnabled = IsNew && IsSaved;
                } else {
                    IsBusy = false;
                    Dialogs.Toast(new ToastConfig($"Cannot add this campaign: {response.Item2}")
                                  .SetDuration(TimeSpan.FromSeconds(6)));
                    return ;
                }

                // No IsUpdate key is passed, unlike the save path.
                NavigateTo<CampaignDetailsViewModel>(new Dictionary<string, object>
                    {
                        { "Campaign", Campaign },
                        { "ContactType", CrmContactType },
                        { "Contact", CrmContact },
                        { "RemoveSource", true }
                    });

                IsBusy = false;
            } catch (Exception ex) {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
                Dialogs.Toast(new ToastConfig("Cannot add new campign")
                              .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// The configured message template is filled with the contact's first name as {0} and the
        /// campaign URL as {1}.
        /// </summary>
        void SendTextMessage() {
            var body = string.Format(GlobalService.SiteConfigs.CampaignMessage, CrmContact.FirstName, Campaign.CampaignURL);
            // Removes spaces and dashes, for example "555 123-4567" becomes "5551234567"; a null
            // phone becomes an empty string.
            var phone = (CrmContact.Phone ?? "").Replace(" ", "").Replace("-", "");

            // SendSms reports false when it cannot text, and a toast then explains this to the
            // user.
            if (!_messagingHelper.SendSms(phone, body)) {
                Dialogs.Toast(new ToastConfig("Texting is not available")
                              .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// Builds a mailto URI in which the subject and body are percent-escaped, so the spaces and
        /// punctuation of the filled template survive in the link. Any exception, from formatting,
        /// from building the Uri or from opening it, ends in the same toast.
        /// </summary>
        void SendEmail() {
            try {
                var subject = "New videos for you";
                var body = string.Format(GlobalService.SiteConfigs.CampaignMessage, CrmContact.FirstName, Campaign.CampaignURL);
                Device.OpenUri(new Uri($"mailto:{CrmContact.Email}?subject={Uri.EscapeDataString(subject)}&body={Uri.EscapeDataString(body)}"));
            } catch (Exception) {
                Dialogs.Toast(new ToastConfig("Cannot email new campign")
                              .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }
    }
}
