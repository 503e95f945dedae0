/*
 * Shows one CRM contact taken from the navigation arguments, loads its campaigns and notes, and
 * offers actions on it. The contact and its type come from `InputArgs` under "Contact" and
 * "ContactType". `OnViewAppearing` fills the display strings and then asks the campaign and note
 * services for lists. Tap commands go to the edit, note and campaign pages, or open the phone,
 * SMS, mail and calendar apps. Deleting asks for confirmation, calls the contact service and goes
 * back only if the service reports success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
    public class ContactDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Services come from the `IOC` container in the constructor, so the page needs no
        /// constructor arguments.
        /// </summary>
        private readonly IContactService _contactService;
        private readonly ICampaignService _campaignService;
        private readonly IContactNoteService _contactNoteService;
        
        private IMessagingHelper _messagingHelper;
        
        /// <summary>
        /// Replaced as a whole on each load rather than changed in place, so the view sees a new
        /// list through `SetProperty`.
        /// </summary>
        public List<Campaign> Campaigns
        {
            get { return _campaigns; }
            set { SetProperty(ref _campaigns, value); }
        }

        public List<ContactNote> ContactNotes
        {
            get { return _contactNotes; }
            set { SetProperty(ref _contactNotes, value); }
        }

        /// <summary>
        /// Read from the navigation arguments on every access, not cached. It throws
        /// `ArgumentException` if the page was opened without a "Contact" entry, so every action on
        /// this page needs that argument.
        /// </summary>
        public Contact CrmContact
        {
            get
            {
                if (!InputArgs.ContainsKey("Contact"))
                    throw new ArgumentException("CrmContact");

                return (Contact) InputArgs["Contact"];
            }
        }

        /// <summary>
        /// Passed on unchanged to the campaign and edit pages, so they know which contact list the
        /// contact belongs to.
        /// </summary>
        public ContactType CrmContactType
        {
            get
            {
                if (!InputArgs.ContainsKey("ContactType"))
                    throw new ArgumentException("CrmContactType");

                return (ContactType) InputArgs["ContactType"];
            }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }

        /// <summary>
        /// Starts as an empty string and is only overwritten when the contact has an IMD number, so
        /// the label stays blank otherwise.
        /// </summary>
        public string Imd
        {
            get { return _imd; }
            set { SetProperty(ref _imd, value); }
        }

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        /// <summary>
        /// Bound flag that is true only while `Campaigns` holds at least one item. `NotesAvailable`
        /// works the same way for notes.
        /// </summary>
        public bool CampaignsAvailable
        {
            get { return _campaignsAvailable; }
            set { SetProperty(ref _campaignsAvailable, value); }
        }

        /// <summary>
        /// Each command is built on first access and reused afterwards through its backing field.
        /// </summary>
        public ICommand EditCommand
        {
            get { return _editCommand ?? (_editCommand = new Command(() => { EditContact(); })); }
        }

        public ICommand AddCampaignCommand
        {
            get { return _addCampaignCommand ?? (_addCampaignCommand = new Command(() => { AddCampaign(); })); }
        }

        public ICommand DeleteCommand
        {
            // The async lambda lets the confirmation dialog be awaited before the delete call
            // runs.
            get { return _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteContact())); }
        }

        public bool NotesAvailable
        {
            get => _notesAvailable;
            set { SetProperty(ref _notesAvailable, value); }
        }

        public ICommand AddNoteCommand
        {
            get { return _addNoteCommand ?? (_addNoteCommand = new Command(() => { AddNote(); })); }
        }

        public ICommand PhoneCallCommand
        {
            get { return _phoneCallCommand ?? (_phoneCallCommand = new Command(() => { MakePhoneCall(); })); }
        }

        public ICommand SendSmsCommand
        {
            get { return _sendSmsCommand ?? (_sendSmsCommand = new Command(() => { SendSms(); })); }
        }

        public ICommand ShowCalendarCommand
        {
            get { return _showCalendarCommand ?? (_showCalendarCommand = new Command(() => { OpenNativeCalendarApp(); })); }
        }

        public ICommand SendEmailCommand
        {
            get { return _sendEmailCommand ?? (_sendEmailCommand = new Command(() => { SendEmail(); })); }
        }
        
        #region Backing fields
        
        private List<Campaign> _campaigns;
        private List<ContactNote> _contactNotes;
        private string _name;
        private string _phone;
        private string _imd = "";
        private string _email;
        private bool _campaignsAvailable;
        private Command _editCommand;
        private Command _addCampaignCommand;
        private Command _deleteCommand;
        private bool _notesAvailable;
        private Command _addNoteCommand;
        private Command _phoneCallCommand;
        private Command _sendSmsCommand;
        private Command _showCalendarCommand;
        private Command _sendEmailCommand;
        
        #endregion

        /// <summary>
        /// Starts with empty lists and both flags false, so bindings have values before the first
        /// load finishes.
        /// </summary>
        public ContactDetailsViewModel()
        {
            _contactService = IOC.Get<IContactService>();
            _campaignService = IOC.Get<ICampaignService>();
            _contactNoteService = IOC.Get<IContactNoteService>();
            _messagingHelper = IOC.Get<IMessagingHelper>();
            
            Campaigns = new List<Campaign>();
            ContactNotes = new List<ContactNote>();
            CampaignsAvailable = false;
            NotesAvailable = false;
        }

        /// <summary>
        /// `async void` because it overrides a void lifecycle hook. Exceptions from the service
        /// calls are handled in the catch block here, since no caller can await them.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            Title = "Contact Details";

            Name = $"{CrmContact.FirstName} {CrmContact.LastName}";
            Email = $"Email: {CrmContact.Email}";

            // The IMD label is set only for a non-empty number, which is formatted by
            // `VMUtils.FormatSSNOrIMD`.
            if (!String.IsNullOrEmpty(CrmContact.ContactIMDNum))
            {
                Imd = $"IMD#: {VMUtils.FormatSSNOrIMD(CrmContact.ContactIMDNum)}";
            }

            // Whitespace-only phone numbers are treated as missing, so no "Phone:" label is shown
            // for them.
            if (!string.IsNullOrWhiteSpace(CrmContact.Phone))
            {
                Phone = $"Phone:{CrmContact.Phone}";
            }

            try
            {
                IsBusy = true;
                // Clearing the lists and flags first hides results from a previous appearance
                // while the new fetch is pending.
                Campaigns = new List<Campaign>();
                CampaignsAvailable = false;
                var getCampaigns = await _campaignService.GetCampaignsForContact(CrmContact.ContactId);
                if (getCampaigns != null && getCampaigns.Count > 0)
                {
                    var tempCampaigns = new List<Campaign>();
                    // Copies the service result into a new list before assigning it, so
                    // `Campaigns` never holds the service's own list instance.
                    getCampaigns.ForEach((cam) =>
                    {
                        tempCampaigns.Add(cam);
                    });
                    Campaigns = tempCampaigns;
                    CampaignsAvailable = true;
                }

                // Notes are fetched only after campaigns succeed. An exception from the campaign
                // call skips the note load entirely.
                ContactNotes = new List<ContactNote>();
                NotesAvailable = false;
                var getNotes = await _contactNoteService.GetNotesForContact(CrmContact.ContactId);
                if (getNotes != null && getNotes.Count > 0)
                {
                    var tempNotes = new List<ContactNote>();
                    getNotes.ForEach((not) =>
                    {
                        tempNotes.Add(not);
                    });
                    ContactNotes = tempNotes;
                    NotesAvailable = true;
                }
                
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Clears the busy flag before handing the error to `ExceptionsManager`, so the
                // spinner never stays on after a failure.
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }

        public void GoToNotesDetailsPage(ContactNote contactNote)
        {
            // The title is cleared before leaving; `OnViewAppearing` sets "Contact Details" again
            // when the page shows.
            Title = string.Empty;

            NavigateTo<ContactNoteDetailsViewModel>(new Dictionary<string, object>
            {
                { "ContactNote", contactNote }
            });
        }

        public void GoToCampaingDetailsPage(Campaign campaign)
        {
            Title = string.Empty;

            // Passes the contact and its type along with the campaign, so the next page can read
            // the same "Contact" and "ContactType" keys.
            NavigateTo<CampaignDetailsViewModel>(new Dictionary<string, object>
            {
                {"Campaign", campaign},
                {"ContactType", CrmContactType},
                {"Contact", CrmContact}
            });
        }
        
        private void AddCampaign()
        {
            Title = string.Empty;

            // A placeholder campaign tied to this contact, with `Consts.DefaultId` as its id and
            // empty name and URL.
            var campaign = new Campaign()
            {
                ContactId = CrmContact.ContactId,
                CampaignId = Consts.DefaultId,
                CampaignName = string.Empty,
                CampaignURL = string.Empty,
            };

            NavigateTo<EditCampaignViewModel>(new Dictionary<string, object>
            {
                {"Campaign", campaign},
                {"ContactType", CrmContactType},
                {"Contact", CrmContact}
            });
        }
        
        public void EditContact()
        {
            // Records the current contact type in `FUtils` before opening the edit page.
            FUtils.LatestContactType = CrmContactType;
            NavigateTo<EditContactViewModel>(new Dictionary<string, object>
            {
                {"Contact", CrmContact},
                {"ContactType", CrmContactType}
            });
        }
        
        private void AddNote()
        {
            Title = string.Empty;

            // `Consts.DefaultId` makes `ContactNoteDetailsViewModel` treat this as a new note:
            // editable, titled "New Note", and saved with the new-note flag. The body starts as a
            // single space.
            var contactNote = new ContactNote()
            {
                ContactId = CrmContact.ContactId,
                ContactNoteId = Consts.DefaultId,
                Note = " "
            };

            NavigateTo<ContactNoteDetailsViewModel>(new Dictionary<string, object>
            {
                { "ContactNote", contactNote },
            });
        }
        
        private void MakePhoneCall()
        {
            // Guards with a toast instead of opening a `tel:` URI with no number.
            if (String.IsNullOrEmpty(CrmContact.Phone))
            {
                ShowDialog("No phone number registered");
                return;
            }
            
            try
            {
                // A failure to open the dialer, such as a malformed URI, is reported as a toast
                // instead of propagating.
                Device.OpenUri(new Uri($"tel:{CrmContact.Phone}"));
            }
            catch (Exception)
            {
                ShowDialog("Cannot open phone app.");
            }
        }

        private void SendSms()
        {
            // Removes spaces and dashes and turns each colon into ":0". For example, "555-12 34"
            // becomes "5551234". A null phone becomes an empty string and triggers the toast
            // below.
            var numero = (CrmContact.Phone ?? "").Replace(" ", "").Replace("-", "").Replace(":", ":0");
            if (String.IsNullOrEmpty(numero))
            {
                ShowDialog("No phone number registered");
                return;
            }
            // The messaging helper reports failure by returning false, which is shown as a toast.
            if (!_messagingHelper.SendSms(numero, String.Empty))
            {
                ShowDialog("Cannot open messager app.");
            }
        }
        
        private void ShowDialog(String message)
        {
            // All user messages on this page are toasts lasting `DefaultToastDuration` seconds.
            ToastConfig config = new ToastConfig(message)
                .SetDuration(TimeSpan.FromSeconds(DefaultToastDuration));
            Dialogs.Toast(config);
        }
        
        private void OpenNativeCalendarApp()
        { 
            // Resolved through `DependencyService` on each call rather than through `IOC`.
            DependencyService.Get<IOpenCalendarService>().OpenCalendar();
        }
        
        private void SendEmail()
        {
            if (String.IsNullOrEmpty(CrmContact.Email))
            {
                ShowDialog("No email provided.");
                return;
            }
            
            try
            {
                Device.OpenUri(new Uri($"mailto:{CrmContact.Email}"));
            }
            catch (Exception)
            {
                ShowDialog("Cannot open mail app.");
            }
        }

        private async Task DeleteContact()
        {
            // Nothing is deleted unless the user taps "Yes".
            var confirmation = await Dialogs.ConfirmAsync("Are you sure you want to delete this contact?", "Confirmation", "Yes", "No");

            if (confirmation)
            {
                await DeleteContactApi(CrmContact.ContactId);
            }
        }

        private async Task DeleteContactApi(int contactId)
        {
            try
            {
                IsBusy = true;

                var result = await _contactService.DeleteContact(contactId);

                IsBusy = false;
                
                // On a false result the page stays open with no message. Only an exception shows
                // the "Cannot delete" toast.
                if (result)
                {
                    NavigateBack();
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;

                ExceptionsManager.Manage(this, ex);

                ShowDialog("Cannot delete this contact.");
            }
        }
    }
}
