/*
 * Drives a screen that creates a new campaign or edits an existing one for a CRM contact, where
 * the user picks videos from "top" and "favorites" groups and may add sponsor and host placement
 * details. Navigation input arguments supply the Campaign, ContactType and Contact.
 * OnViewAppearing reads them, decides new versus existing from the campaign id, loads videos from
 * the campaign service and fills the form. The add and save commands validate, call the service,
 * copy results into the shared Campaign object and navigate to the details screen. The email and
 * text commands then build a message from a configured template and Campaign.CampaignURL, so they
 * depend on a save having set that URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using Xamarin.Forms;
using QUABETO.Recruitment.Core.Helpers.UI;
using ZalveTo.Recruitment.ViewModels.Application;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
    /// <summary>
    /// Keeps two pairs of grouped video collections: the full top and favorites groups, whose items
    /// carry the selection state, and "expanded" variants built from the same videos with a false
    /// second argument to GetGroups and rebuilt by GetExpandedGroups after a group is toggled.
    /// </summary>
    public class CampaignEditViewModel : BaseViewModel
    {
        /// <summary>
        /// Shown by both AddCampaign and SaveCampaign when no video is selected and neither the
        /// savings guide nor the upline placement is included.
        /// </summary>
        const string SelectionWarning = "At least one video must be selected";
        ICampaignService _campaignService;
        IMessagingHelper _messagingHelper;
        /// <summary>
        /// Full list returned by the service for the contact type; AddCampaign reads selections
        /// from this list, while SaveCampaign reads them through the group collections.
        /// </summary>
        List<CampaignVideo> _videos;
        /// <summary>
        /// Each collection setter raises a change notification, so the load methods can replace a
        /// whole collection and the bound view refreshes.
        /// </summary>
        ObservableCollection<CampaignGroup> _topVideosGroup;
        ObservableCollection<CampaignGroup> _topVideosExpandedGroup;
        ObservableCollection<CampaignGroup> _favoritesVideosGroup;
        ObservableCollection<CampaignGroup> _favoritesVideosExpandedGroup;

        public ObservableCollection<CampaignGroup> TopVideosGroup
        {
            get => _topVideosGroup;
            set { _topVideosGroup = value; OnPropertyChanged(nameof(TopVideosGroup)); }
        }
        public ObservableCollection<CampaignGroup> TopVideosExpandedGroup
        {
            get => _topVideosExpandedGroup;
            set { _topVideosExpandedGroup = value; OnPropertyChanged(nameof(TopVideosExpandedGroup)); }
        }

        public ObservableCollection<CampaignGroup> FavoritesVideosGroup
        {
            get => _favoritesVideosGroup;
            set { _favoritesVideosGroup = value; OnPropertyChanged(nameof(FavoritesVideosGroup)); }
        }
        public ObservableCollection<CampaignGroup> FavoritesVideosExpandedGroup
        {
            get => _favoritesVideosExpandedGroup;
            set { _favoritesVideosExpandedGroup = value; OnPropertyChanged(nameof(FavoritesVideosExpandedGroup)); }
        }

        /// <summary>
        /// Assigned from outside; it is dereferenced in OnViewAppearing for an existing campaign
        /// and in validation, add and save whenever ApplyFromCampaign is true, so it must be set
        /// before those run.
        /// </summary>
        public UplineViewModel UplineViewModel { get; set; }
        /// <summary>
        /// Read from the navigation arguments on every access with no caching, so it throws
        /// ArgumentException whenever the key was not passed; the same instance is mutated by add
        /// and save and then forwarded to the details screen.
        /// </summary>
        public Campaign Campaign
        {
            get
            {
                if (InputArgs.ContainsKey("Campaign"))
                {
                    return (Campaign)InputArgs["Campaign"];
                }
                throw new ArgumentException("Campaign");
            }
        }
        /// <summary>
        /// Cast to int when asking the service for videos, and forwarded unchanged to the details
        /// and favorites screens.
        /// </summary>
        public ContactType CrmContactType
        {
            get
            {
                if (InputArgs.ContainsKey("ContactType"))
                {
                    return (ContactType)InputArgs["ContactType"];
                }
                throw new ArgumentException("CrmContactType");
            }
        }
        /// <summary>
        /// Supplies FirstName, Email and Phone to the email and text message builders.
        /// </summary>
        public Contact CrmContact
        {
            get
            {
                if (InputArgs.ContainsKey("Contact"))
                {
                    return (Contact)InputArgs["Contact"];
                }
                throw new ArgumentException("CrmContact");
            }
        }
        /// <summary>
        /// Holds Name and FromName so one Validate call checks both fields.
        /// </summary>
        public Form Form { get; set; }
        Field<string> _name;
        public Field<string> Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }
        Field<string> _fromName;
        public Field<string> FromName
        {
            get
            {
                return _fromName;
            }
            set
            {
                SetProperty(ref _fromName, value);
            }
        }

        /// <summary>
        /// Acts as a tab selector: 0 means the top videos are active, any other value means
        /// favorites; UpdateVideoGroupContent and SaveCampaign branch on it.
        /// </summary>
        int _videosSelected;
        public int VideosSelected
        {
            get
            {
                return _videosSelected;
            }
            set
            {
                SetProperty(ref _videosSelected, value);
            }
        }

        /// <summary>
        /// True once the campaign exists on the server: set when an existing campaign with videos
        /// is loaded, or after a successful add or save.
        /// </summary>
        bool _isSaved;
        public bool IsSaved
        {
            get { return _isSaved; }
            set { SetProperty(ref _isSaved, value); }
        }

        /// <summary>
        /// When true, the upline form is validated and its values are copied into the sponsor and
        /// host fields; on load it is derived from a non-empty HostName, which is why SaveCampaign
        /// blanks HostName when it is false.
        /// </summary>
        bool _applyFromCampaign;
        public bool ApplyFromCampaign
        {
            get { return _applyFromCampaign; }
            set { SetProperty(ref _applyFromCampaign, value); }
        }

        bool _includeSavingGuidebook;
        public bool IncludeSavingGuidebook
        {
            get { return _includeSavingGuidebook; }
            set { SetProperty(ref _includeSavingGuidebook, value); }
        }

        /// <summary>
        /// Computed as IsNew &amp;&amp; IsSaved, so it becomes true only for a campaign created in
        /// this screen; editing an existing campaign leaves it false even after saving.
        /// </summary>
        bool _sendSMSAndEmailEnabled;
        public bool SendSMSAndEmailEnabled
        {
            get { return _sendSMSAndEmailEnabled; }
            set { SetProperty(ref _sendSMSAndEmailEnabled, value); }
        }

        /// <summary>
        /// Set in OnViewAppearing from the campaign id, copied onto every loaded video and passed
        /// to the details screen as the inverse of IsUpdate.
        /// </summary>
        bool _isNew;
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }

        /// <summary>
        /// Created on first access and cached so the binding always sees the same command; the
        /// async lambda awaits AddCampaign, which handles its own exceptions.
        /// </summary>
        Command _addCommand;
        public ICommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new Command(
                    async () => await AddCampaign()
                ));
            }
        }

        Command _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new Command(
                    async () => await SaveCampaign()
                ));
            }
        }

        Command _sendEmailCommand;
        public ICommand SendEmailCommand
        {
            get
            {
                return _sendEmailCommand ?? (_sendEmailCommand = new Command(
                    () => SendEmail()
                ));
            }
        }

        Command _sendTextMessage;
        public ICommand SendTxtMsgCommand
        {
            get
            {
                return _sendTextMessage ?? (_sendTextMessage = new Command(
                    () => SendTextMessage()
                ));
            }
        }

        Command _editFavoritesCommand;
        public ICommand EditFavoritesCommand
        {
            get
            {
                return _editFavoritesCommand ?? (_editFavoritesCommand = new Command(
                    () => EditFavorites()
                ));
            }
        }

        /// <summary>
        /// Flips Expanded on the group with the same GroupId in the active full collection, using
        /// the passed group's current state, then rebuilds the matching expanded collection; a
        /// group whose Expanded is false ends up true. The id must exist in the active collection,
        /// because FirstOrDefault otherwise yields null.
        /// </summary>
        public void UpdateVideoGroupContent(CampaignGroup group)
        {
            if (VideosSelected == 0)
            {
                TopVideosGroup.FirstOrDefault(a => a.GroupId == group.GroupId).Expanded = !group.Expanded;
                // Assigning an empty collection and then the rebuilt one raises two change
                // notifications in a row.
                TopVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
                TopVideosExpandedGroup = Core.Utils.GetExpandedGroups(TopVideosGroup);
            }
            else
            {
                FavoritesVideosGroup.FirstOrDefault(a => a.GroupId == group.GroupId).Expanded = !group.Expanded;
                FavoritesVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
                FavoritesVideosExpandedGroup = Core.Utils.GetExpandedGroups(FavoritesVideosGroup);
            }

        }

        /// <summary>
        /// Services come from the IOC container. The four collections start empty so the Clear
        /// calls in the load methods and the loops in SaveCampaign never meet null. Name is
        /// required with a length between 2 and 50; FromName has no rules.
        /// </summary>
        public CampaignEditViewModel()
        {
            _campaignService = IOC.Get<ICampaignService>();
            _messagingHelper = IOC.Get<IMessagingHelper>();
            TopVideosGroup = new ObservableCollection<CampaignGroup>();
            TopVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
            FavoritesVideosGroup = new ObservableCollection<CampaignGroup>();
            FavoritesVideosExpandedGroup = new ObservableCollection<CampaignGroup>();
            Name = new Field<string>
            {
                Title = "Campaign Name",
                Rules = Rules.Create()
                        .Required()
                        .Between(2, 50),
                Value = string.Empty
            };
            FromName = new Field<string>
            {
                Title = "From Name",
                Value = string.Empty
            };
            Form = new Form
            {
                Fields = new List<Field> {
                    Name,
                    FromName
                }
            };
        }

        /// <summary>
        /// The order matters: videos load first, then Name and FromName are filled, so a non-empty
        /// Campaign.FromName overrides the logged-in user's name set for a new campaign. An
        /// existing campaign whose CampaignVideos is null loads no videos and keeps IsSaved false.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            // A campaign whose CampaignId equals Core.Consts.DefaultId is treated as new and
            // titled "New Campaign"; any other id gives "Edit".
            IsNew = Campaign.CampaignId == Core.Consts.DefaultId;
            Title = IsNew ? "New Campaign" : "Edit";
            if (IsNew)
            {
                await LoadVideosForNewCampaign();
                FromName.Value = ZalveTo.Recruitment.Core.Services.AuthenticationService.GetLoggedInUser().FullName;
            }
            else if (Campaign.CampaignVideos != null)
            {
                IsSaved = true;
                await LoadVideosForCampaign();
            }

            // On the first appearance of a new campaign IsSaved is still false here, so sending
            // stays disabled until AddCampaign succeeds.
            SendSMSAndEmailEnabled = IsNew && IsSaved;
            Name.Value = Campaign.CampaignName;
            if (!string.IsNullOrEmpty(Campaign.FromName))
            {
                FromName.Value = Campaign.FromName;
            }
            if (!IsNew)
            {
                ApplyFromCampaign = !string.IsNullOrEmpty(Campaign.HostName);
                IncludeSavingGuidebook = Campaign.SavingsGuide;
                UplineViewModel.PlacementName.Value = Campaign.SponsorName;
                UplineViewModel.PlacementSSN.Value = Campaign.SponsorSSNOrIDEnc;
                UplineViewModel.HostName.Value = Campaign.HostName;
                UplineViewModel.HostSSN.Value = Campaign.HostSSNOrIDEnc;
                // Left or right placement is stored in the upline field as 1 or 0 and turned back
                // into a bool with "== 1" in add and save.
                UplineViewModel.PlacementLeft.Value = Campaign.SponsorLR ? 1 : 0;
            }
        }

        /// <summary>
        /// Fetches videos for the contact type, marks each with IsNew and splits them by the
        /// TopVideo and Favorite flags; a video with both flags appears in both sets. A null result
        /// leaves the previous collections untouched. IsBusy is reset on success and in the catch
        /// block.
        /// </summary>
        async Task LoadVideosForNewCampaign()
        {
            try
            {
                IsBusy = true;
                _videos = await _campaignService.GetCampaignVideos((int)CrmContactType);

                if (_videos != null)
                {
                    TopVideosExpandedGroup.Clear();
                    FavoritesVideosExpandedGroup.Clear();
                    _videos.ForEach(v =>
                    {
                        v.IsNew = IsNew;
                    });
                    TopVideosGroup = Core.Utils.GetGroups(_videos.Where(v => v.TopVideo).ToList());
                    TopVideosExpandedGroup = Core.Utils.GetGroups(_videos.Where(v => v.TopVideo).ToList(), false);
                    FavoritesVideosGroup = Core.Utils.GetGroups(_videos.Where(v => v.Favorite).ToList());
                    FavoritesVideosExpandedGroup = Core.Utils.GetGroups(_videos.Where(v => v.Favorite).ToList(), false);
                }
                IsBusy = false;
            }
            catch (Exception exc)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, exc);
            }
        }


        /// <summary>
        /// Same as the new-campaign load, but first marks videos already in the campaign as
        /// selected and copies their TimeWatched. The label truncates a fraction to a whole
        /// percent: 0.456 gives (int)45.6 = 45 and "45%". OrderByDescending on IsSelected puts
        /// selected videos first, and being a stable sort it keeps the service order within each
        /// part.
        /// </summary>
        async Task LoadVideosForCampaign()
        {
            try
            {
                IsBusy = true;
                _videos = await _campaignService.GetCampaignVideos((int)CrmContactType);

                if (_videos != null)
                {
                    if (Campaign.CampaignVideos != null)
                    {
                        _videos.ForEach(v =>
                        {
                            // Matches by VideoId and takes only the first campaign video with that
                            // id.
                            var cv = Campaign.CampaignVideos.FirstOrDefault(ccv => ccv.VideoId == v.VideoId);
                            if (cv != null)
                            {
                                v.IsSelected = true;
                                v.TimeWatched = cv.TimeWatched;
                            }
                            v.PercentageLabel = string.Format("{0}%", (int)(v.TimeWatched * 100));
                            v.IsNew = IsNew;
                        });
                    }
                    TopVideosExpandedGroup.Clear();
                    FavoritesVideosExpandedGroup.Clear();
                    TopVideosGroup = Core.Utils.GetGroups(_videos.Where(v => v.TopVideo).OrderByDescending(v => v.IsSelected).ToList());
                    TopVideosExpandedGroup = Core.Utils.GetGroups(_videos.Where(v => v.TopVideo).OrderByDescending(v => v.IsSelected).ToList(), false);
                    FavoritesVideosGroup = Core.Utils.GetGroups(_videos.Where(v => v.Favorite).OrderByDescending(v => v.IsSelected).ToList());
                    FavoritesVideosExpandedGroup = Core.Utils.GetGroups(_videos.Where(v => v.Favorite).OrderByDescending(v => v.IsSelected).ToList(), false);
                }
                IsBusy = false;
            }
            catch (Exception exc)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, exc);
            }
        }

        /// <summary>
        /// Stops at the first failing form, so upline errors are shown only after Name and FromName
        /// pass.
        /// </summary>
        bool ValidateAndShowErrors()
        {
            var results = Form.Validate();
            if (results.Count > 0)
            {
                SetValidationResults(results);
                return false;
            }

            if (ApplyFromCampaign)
            {
                var uplineResults = UplineViewModel.Form.Validate();
                if (uplineResults.Count > 0)
                {
                    SetValidationResults(uplineResults);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a new Campaign from the form instead of sending the shared one; only when the
        /// service returns a campaign are id, name, videos, URL and FromName copied into the shared
        /// Campaign, so the details screen receives the server's values.
        /// </summary>
        async Task AddCampaign()
        {
            if (!ValidateAndShowErrors())
            {
                return;
            }

            // A null video list is treated as empty, so only the savings guide or the upline
            // placement can then satisfy the check below.
            var selectedVideos = _videos?.Where(v => v.IsSelected).ToList() ?? new List<CampaignVideo>();
            // Any one of the three suffices: with the guide off, upline off and zero videos the
            // alert is shown and nothing is sent.
            if (!IncludeSavingGuidebook && !ApplyFromCampaign && selectedVideos.Count == 0)
            {
                Dialogs.Alert(SelectionWarning, "Error", "Ok");
                return;
            }

            try
            {
                IsBusy = true;
                var campaign = new Campaign()
                {
                    CampaignName = Name.Value,
                    ContactId = Campaign.ContactId,
                    SavingsGuide = IncludeSavingGuidebook,
                    CampaignVideos = new List<CampaignVideo>(selectedVideos),
                    FromName = FromName.Value
                };
                if (ApplyFromCampaign)
                {
                    campaign.SponsorName = UplineViewModel.PlacementName.Value;
                    campaign.SponsorSSNOrIDEnc = UplineViewModel.PlacementSSN.Value;
                    campaign.HostName = UplineViewModel.HostName.Value;
                    campaign.HostSSNOrIDEnc = UplineViewModel.HostSSN.Value;
                    campaign.SponsorLR = (int)UplineViewModel.PlacementLeft.Value == 1;
                }

                // The result pairs a campaign (Item1, null on failure) with a message (Item2) that
                // is shown in the failure toast.
                var campaignResult = await _campaignService.AddCampaign(campaign);
                if (campaignResult.Item1 != null)
                {
                    Campaign.CampaignId = campaignResult.Item1.CampaignId;
                    Campaign.CampaignName = campaignResult.Item1.CampaignName;
                    Campaign.CampaignVideos = new List<CampaignVideo>(campaignResult.Item1.CampaignVideos);
                    Campaign.CampaignURL = campaignResult.Item1.CampaignURL;
                    Campaign.FromName = campaignResult.Item1.FromName;
                    IsSaved = true;
                    SendSMSAndEmailEnabled = IsNew && IsSaved;
                }
                else
                {
                    IsBusy = false;
                    Dialogs.Toast(new ToastConfig($"Cannot add this campaign: {campaignResult.Item2}").SetDuration(TimeSpan.FromSeconds(6)));
                    return;
                };
                // RemoveSource is passed as true to the details screen; IsUpdate is not passed
                // here.
                NavigateTo<CampaignDetailsViewModel>(new Dictionary<string, object>
                {
                    { "Campaign", Campaign },
                    { "ContactType", CrmContactType },
                    { "Contact", CrmContact },
                    { "RemoveSource", true }
                });
                IsBusy = false;
            }
            catch (Exception exc)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, exc);
                Dialogs.Toast(new ToastConfig($"Cannot add new campign")
                .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// Gathers selected videos only from the groups of the active tab, so selections made in
        /// the other tab are not sent. Unlike AddCampaign, it edits the shared Campaign in place
        /// before calling the service, so on failure those edits stay in memory.
        /// </summary>
        async Task SaveCampaign()
        {
            if (!ValidateAndShowErrors())
            {
                return;
            }

            var selectedVideos = new List<CampaignVideo>();
            if (VideosSelected == 0)
            {
                foreach (var topGroup in TopVideosGroup)
                {
                    var groupSelectedVideos = topGroup.Where(a => a.IsSelected).ToList();
                    selectedVideos.AddRange(groupSelectedVideos);
                }
            }
            else
            {
                foreach (var favoritesGroup in FavoritesVideosGroup)
                {
                    var favoritesSelectedVideos = favoritesGroup.Where(a => a.IsSelected).ToList();
                    selectedVideos.AddRange(favoritesSelectedVideos);
                }
            }
            if (!IncludeSavingGuidebook && !ApplyFromCampaign && selectedVideos.Count == 0)
            {
                Dialogs.Alert(SelectionWarning, "Error", "Ok");
                return;
            }

            try
            {
                IsBusy = true;
                Campaign.CampaignName = Name.Value;
                Campaign.FromName = FromName.Value;
                // The list is replaced and filled only after the upline fields are set, with the
                // videos collected above.
                Campaign.CampaignVideos = new List<CampaignVideo>();
                Campaign.SavingsGuide = IncludeSavingGuidebook;
                if (ApplyFromCampaign)
                {
                    Campaign.SponsorName = UplineViewModel.PlacementName.Value;
                    Campaign.SponsorSSNOrIDEnc = UplineViewModel.PlacementSSN.Value;
                    Campaign.HostName = UplineViewModel.HostName.Value;
                    Campaign.HostSSNOrIDEnc = UplineViewModel.HostSSN.Value;
                    Campaign.SponsorLR = (int)UplineViewModel.PlacementLeft.Value == 1;
                }
                else
                {
                    // Clearing HostName makes ApplyFromCampaign load as false next time, since it
                    // is derived from a non-empty HostName; the sponsor fields are left as they
                    // were.
                    Campaign.HostName = "";
                }
                Campaign.CampaignVideos.AddRange(selectedVideos);
                var campaignResult = await _campaignService.SaveCampaign(Campaign);
                if (campaignResult.Item1 != null)
                {
                    // Only the URL is taken from the service result; the other fields already hold
                    // the values that were sent.
                    Campaign.CampaignURL = campaignResult.Item1.CampaignURL;
                    IsSaved = true;
                    SendSMSAndEmailEnabled = IsNew && IsSaved;
                }
                else
                {
                    IsBusy = false;
                    Dialogs.Toast(
                    new ToastConfig($"Cannot save this campaign: {campaignResult.Item2}")
                    .SetDuration(TimeSpan.FromSeconds(6)));
                    return;
                }
                // Title is cleared before navigating to the details screen.
                Title = string.Empty;
                NavigateTo<CampaignDetailsViewModel>(new Dictionary<string, object>
                { 
                    { "Campaign", Campaign },
                    { "ContactType", CrmContactType },
                    { "Contact", CrmContact },
                    { "RemoveSource", true },
                    { "IsUpdate", !IsNew }
                });
                IsBusy = false;
            }
            catch (Exception exc)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, exc);
                Dialogs.Toast(new ToastConfig($"Cannot save campign.")
                .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// The configured template is formatted with the contact's first name as {0} and the
        /// campaign URL as {1}. Subject and body are escaped with EscapeDataString so spaces and
        /// "&amp;" do not break the mailto query. Any exception, for example from a template that
        /// does not fit the arguments or an invalid Uri, ends in a toast instead.
        /// </summary>
        void SendEmail()
        {
            try
            {
                var subject = "New videos for you";
                var body = $"{string.Format(GlobalService.SiteConfigs.CampaignMessage, CrmContact.FirstName, Campaign.CampaignURL)}";
                Device.OpenUri(new Uri($"mailto:{CrmContact.Email}?subject={Uri.EscapeDataString(subject)}&body={Uri.EscapeDataString(body)}"));
            }
            catch (Exception)
            {
                Dialogs.Toast(new ToastConfig($"Cannot email new campign")
                .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// Uses the same template as the email. There is no try/catch here, so a formatting
        /// exception leaves the method and the command.
        /// </summary>
        void SendTextMessage()
        {
            var message = $"{string.Format(GlobalService.SiteConfigs.CampaignMessage, CrmContact.FirstName, Campaign.CampaignURL)}";
            // A null phone becomes an empty string; spaces and hyphens are stripped, so "12 34-56"
            // becomes "123456".
            var number = (CrmContact.Phone ?? "").Replace(" ", "").Replace("-", "");
            // A false return from SendSms, meaning the message could not be handed off, shows the
            // toast.
            if (!_messagingHelper.SendSms(number, message))
            {
                Dialogs.Toast(new ToastConfig($"Texting is not available")
                .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// Only the contact type is passed to the favorites screen.
        /// </summary>
        void EditFavorites()
        {
            NavigateTo<FavoritesVideoViewModel>(new Dictionary<string, object>
                {
                    { "ContactType", CrmContactType },
                });
        }
    }
}
