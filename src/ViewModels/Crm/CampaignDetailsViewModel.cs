/*
 * Backs a campaign details screen: it reads the campaign, contact type and contact from the
 * navigation arguments, shows the campaign's videos ordered by SortOrder, and exposes commands to
 * edit, delete, email, text and reorder them. The getters throw when a required argument is
 * missing, so every step that reads Campaign or CrmContact depends on the navigating caller having
 * supplied those keys. Saving renumbers the campaign's videos from the current Videos order and
 * sends the whole campaign to the campaign service; deleting asks for confirmation first and
 * navigates back on success.
 */
using Acr.UserDialogs;
using Plugin.DeviceInfo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using QUABETO.Recruitment.Core.Helpers;
using QUABETO.Recruitment.Core.ViewModels;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
    public class CampaignDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Both services are resolved once in the constructor and kept for the life of the view
        /// model.
        /// </summary>
        private ICampaignService _campaignService;
        private IMessagingHelper _messagingHelper;

        bool _isGroupingVisible;
        public bool IsGroupingVisible
        {
            get { return _isGroupingVisible; }
            set { SetProperty(ref _isGroupingVisible, value); }
        }

        IEnumerable<IGrouping<string, CampaignVideo>> _groupedVideos;
        public IEnumerable<IGrouping<string, CampaignVideo>> GroupedVideos
        {
            get { return _groupedVideos; }
            set { SetProperty(ref _groupedVideos, value); }
        }

        ObservableListGroupCollection<string, CampaignVideo> _grouppedCollection;
        public ObservableListGroupCollection<string, CampaignVideo> GroupedCollection
        {
            get { return _grouppedCollection; }
            set { SetProperty(ref _grouppedCollection, value); }
        }

        private ObservableListCollection<CampaignVideo> _videos = new ObservableListCollection<CampaignVideo>();
        public ObservableListCollection<CampaignVideo> Videos
        {
            get { return _videos; }
            set { SetProperty(ref _videos, value); }
        }

        /// <summary>
        /// Read from InputArgs on every access rather than cached; a missing "Campaign" key throws
        /// ArgumentException wherever this is used, including OnViewAppearing.
        /// </summary>
        public Campaign Campaign
        {
            get
            {
                if (InputArgs.ContainsKey("Campaign"))
                {
                    return (Campaign)InputArgs["Campaign"];
                }
                else
                {
                    throw new ArgumentException("Campaign");
                }
            }
        }

        /// <summary>
        /// Unlike the other arguments this one is optional: a missing key yields false instead of
        /// throwing.
        /// </summary>
        public bool RemoveSource
        {
            get
            {
                return InputArgs.ContainsKey("RemoveSource") && (bool)InputArgs["RemoveSource"];
            }
        }

        public ContactType CrmContactType
        {
            get
            {
                if (InputArgs.ContainsKey("ContactType"))
                {
                    return (ContactType)InputArgs["ContactType"];
                }
                else
                {
                    throw new ArgumentException("CrmContactType");
                }
            }
        }

        public Contact CrmContact
        {
            get
            {
                if (InputArgs.ContainsKey("Contact"))
                {
                    return (Contact)InputArgs["Contact"];
                }
                else
                {
                    throw new ArgumentException("CrmContact");
                }
            }
        }

        bool _allowOrdering;
        public bool AllowOrdering
        {
            get { return _allowOrdering; }
            set { SetProperty(ref _allowOrdering, value); }
        }

        Field<string> _name;
        public Field<string> Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        Command _editCommand;
        /// <summary>
        /// Created on first read and then reused, so each binding gets the same command instance;
        /// the other lazy commands below work the same way.
        /// </summary>
        public System.Windows.Input.ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new Command(() => { EditCampaign(); });
                }
                return _editCommand;
            }
        }

        Command _deleteCommand;
        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new Command(async () => { await DeleteCampaign(); });
                }
                return _deleteCommand;
            }
        }

        Command _sendEmailCommand;
        public System.Windows.Input.ICommand SendEmailCommand
        {
            get
            {
                if (_sendEmailCommand == null)
                {
                    _sendEmailCommand = new Command(() => { SendEmail(); });
                }
                return _sendEmailCommand;
            }
        }

        Command _sendTextMessage;
        public System.Windows.Input.ICommand SendTxtMsgCommand
        {
            get
            {
                if (_sendTextMessage == null)
                {
                    _sendTextMessage = new Command(() => { SendTextMessage(); });
                }
                return _sendTextMessage;
            }
        }

        Command _helpCommand;
        public System.Windows.Input.ICommand HelpCommand
        {
            get
            {
                if (_helpCommand == null)
                {
                    _helpCommand = new Command(() => { HelpMessage(); });
                }
                return _helpCommand;
            }
        }

        Command _editListVideoCommand;
        /// <summary>
        /// Assigned in the constructor rather than lazily; HelpMessage replaces the field without
        /// raising a change notification.
        /// </summary>
        public System.Windows.Input.ICommand EditListVideoCommand
        {
            get { return _editListVideoCommand; }
        }

        Command _updateCommand;
        public System.Windows.Input.ICommand UpdateCommand
        {
            get { return _updateCommand; }
        }

        /// <summary>
        /// The constructor body runs in order: services, empty Videos, the two eager commands, the
        /// name field, then the flags.
        /// </summary>
        public CampaignDetailsViewModel()
        {
            _campaignService = IOC.Get<ICampaignService>();
            _messagingHelper = IOC.Get<IMessagingHelper>();

            Videos = new ObservableListCollection<CampaignVideo>();
            _editListVideoCommand = new Command(() =>
            {
                AllowOrdering = !AllowOrdering;
            });

            _updateCommand = new Command(async () =>
            {
                await UpdateListVideos();
            });

            this.Name = new Field<string>()
            {
                Title = "Campaign Name",
                Rules = Rules.Create().Required().Regex(GlobalService.RegExps.Name),
                Value = string.Empty
            };

            // The constructor always turns ordering off; only EditListVideoCommand toggles it on.
            AllowOrdering = false; //kill reordering for this iteration
            IsGroupingVisible = true;

            // Writes the backing field directly, so no change notification follows the earlier
            // IsGroupingVisible = true. The major part of the version string decides it, e.g.
            // "7.1.1" gives 7 and keeps grouping, "6.0" gives 6 and hides it. A major part that is
            // not a number makes Convert.ToInt16 throw inside the constructor.
            if (Device.RuntimePlatform == "Android")
            {
                var majorVersion = CrossDeviceInfo.Current.Version.Split('.')[0];
                short os = Convert.ToInt16(majorVersion);
                _isGroupingVisible = os >= 7;
            }
        }

        /// <summary>
        /// Runs on each appearance, so returning from the edit screen restores the title cleared by
        /// EditCampaign and reloads the videos and name from the current Campaign.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            Title = "Campaign Details";

            if (Campaign.CampaignVideos != null)
            {
                LoadVideosForCampaign();
            }

            Name.Value = Campaign.CampaignName;
        }

        /// <summary>
        /// The old collection is cleared first, then Videos is replaced with a new one so the
        /// SetProperty notification rebinds the view. With no CampaignVideos, Videos stays empty.
        /// </summary>
        private void LoadVideosForCampaign()
        {
            try
            {
                IsBusy = true;
                Videos.Clear();

                if (Campaign.CampaignVideos != null)
                {
                    // Example: videos with SortOrder 3, 1, 2 appear in the list as 1, 2, 3.
                    Videos = new ObservableListCollection<CampaignVideo>(Campaign.CampaignVideos.OrderBy(a => a.SortOrder));
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }

        /// <summary>
        /// Forwards all three input arguments; each getter throws if its key is absent, so the edit
        /// screen can only be opened when all three were passed in.
        /// </summary>
        private void EditCampaign()
        {
            Title = string.Empty;
            this.NavigateTo<EditCampaignViewModel>(new Dictionary<string, object>()
            {
                { "Campaign", this.Campaign },
                { "ContactType", this.CrmContactType },
                { "Contact", this.CrmContact }
            });
        }

        /// <summary>
        /// Any failure, including a missing Contact argument or a failing email helper, is turned
        /// into a toast rather than propagated.
        /// </summary>
        private void SendEmail()
        {
            try
            {
                var subject = "New videos for you";
                var fullName = Session.Instance.User.FullName;
                // The configured message template receives the contact's first name as {0}, the
                // campaign URL as {1} and the signed-in user's full name as {2}.
                var body = string.Format(GlobalService.SiteConfigs.CampaignMailMessage, this.CrmContact.FirstName, this.Campaign.CampaignURL, fullName);

                IOC.Get<IGlobalHelper>().SendEmail(this.CrmContact.Email, subject, body);
            }
            catch (Exception)
            {
                Dialogs.Toast(new ToastConfig("Cannot email new campign").SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// Unlike SendEmail this has no try/catch; only a false return from SendSms is reported to
        /// the user.
        /// </summary>
        private void SendTextMessage()
        {
            var msg = string.Format(GlobalService.SiteConfigs.CampaignMessage, this.CrmContact.FirstName, this.Campaign.CampaignURL);
            // Spaces and dashes are removed and a null phone becomes empty, e.g. "555 123-4567"
            // becomes "5551234567".
            var phone = (this.CrmContact.Phone ?? "").Replace(" ", "").Replace("-", "");

            if (!_messagingHelper.SendSms(phone, msg))
            {
                Dialogs.Toast(new ToastConfig("Texting is not available").SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// Installs a fresh toggle command in the field; bindings that already read
        /// EditListVideoCommand keep the previous instance because no property change is raised.
        /// </summary>
        private void HelpMessage()
        {
            this._editListVideoCommand = new Command(() =>
            {
                AllowOrdering = !AllowOrdering;
            });
            Dialogs.Alert("Tap the drag and drop icon to enable sorting, then select and hold any item and drag the item to the desired position. Tap the save icon to update the campaign before sending.", "Ordering", "ok");
        }

        /// <summary>
        /// Nothing is sent to the service unless the user answers Yes.
        /// </summary>
        private async Task DeleteCampaign()
        {
            var confirmDelete = await Dialogs.ConfirmAsync("Are you sure, you want delete this campaign?", "Confirmation", "Yes", "No");
            if (confirmDelete)
            {
                await DeleteCampaignApi(Campaign.CampaignId);
            }
        }

        /// <summary>
        /// IsBusy is reset before navigating back so the busy indicator does not outlive the
        /// screen. A false response and an exception both show the same toast; only the exception
        /// is also passed to ExceptionsManager.
        /// </summary>
        private async Task DeleteCampaignApi(int campaignId)
        {
            try
            {
                IsBusy = true;
                var response = await _campaignService.DeleteCampaign(campaignId);
                IsBusy = false;

                if (response)
                {
                    NavigateBack();
                }
                else
                {
                    Dialogs.Toast(new ToastConfig("Cannot delete this campaign.").SetDuration(TimeSpan.FromSeconds(DefaultToastDuration)));
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
                Dialogs.Toast(new ToastConfig("Cannot delete this campaign.").SetDuration(TimeSpan.FromSeconds(DefaultToastDuration)));
            }
        }

        /// <summary>
        /// Turning AllowOrdering off first ends drag mode before the save starts.
        /// </summary>
        private async Task UpdateListVideos()
        {
            try
            {
                IsBusy = true;
                AllowOrdering = false;

                // Sort orders are rewritten from 1 upward in the current Videos order, matched to
                // the campaign's own video objects by VideoId: Videos ordered B, A sets B to 1 and
                // A to 2. A video with no match gives null and the resulting exception is handled
                // by the catch below.
                int sortOrder = 1;
                foreach (var video in Videos)
                {
                    var existingCampaignVideo = this.Campaign.CampaignVideos.FirstOrDefault(a => a.VideoId == video.VideoId);
                    existingCampaignVideo.SortOrder = sortOrder;
                    sortOrder += 1;
                }

                // The tuple carries the saved campaign in Item1, or null with a message in Item2;
                // only the returned CampaignURL is copied back onto the local campaign.
                var response = await _campaignService.SaveCampaign(this.Campaign);
                if (response.Item1 != null)
                {
                    Campaign.CampaignURL = response.Item1.CampaignURL;
                    Dialogs.Toast(new ToastConfig("Campaign data saved.").SetDuration(TimeSpan.FromSeconds(6)));
                }
                else
                {
                    Dialogs.Toast(new ToastConfig($"Cannot save this campaign: {response.Item2}").SetDuration(TimeSpan.FromSeconds(6)));
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
                Dialogs.Toast(new ToastConfig("Cannot save campign.").SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// A nested standalone INotifyPropertyChanged helper; CampaignDetailsViewModel itself
        /// derives from BaseViewModel, not from this class.
        /// </summary>
        public class ObservableObject : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Returns false and raises nothing when the new value equals the stored one by the
            /// default comparer; otherwise stores it, runs onChanged and then raises
            /// PropertyChanged with the caller's member name.
            /// </summary>
            protected bool SetProperty<T>(ref T backingStore, T value,
                [CallerMemberName] string propertyName = "",
                Action onChanged = null)
            {
                if (EqualityComparer<T>.Default.Equals(backingStore, value))
                    return false;

                backingStore = value;
                onChanged?.Invoke();
                OnPropertyChanged(propertyName);
                return true;
            }

            /// <summary>
            /// CallerMemberName fills in the calling property's name when none is given; with no
            /// subscribers nothing is raised.
            /// </summary>
            protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
