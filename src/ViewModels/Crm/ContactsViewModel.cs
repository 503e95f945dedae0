/*
 * Lists the contacts of one type, either IMD or prospect, chosen by the "ContactType" navigation
 * argument. It keeps the full list in `Contacts` and a derived `FilteredContacts` for display. The
 * derived list is rebuilt from `FilterCriteria` and `SelectedContactStatus` whenever either
 * changes or a load finishes. `OnViewAppearing` reloads from the service on every appearance and
 * sets the title once. Other methods open the detail, edit, device-contact and new-IMD pages,
 * passing the contact type along.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
    public class ContactsViewModel : BaseViewModel
    {
        private readonly IContactService _contactService;
        /// <summary>
        /// True until the first `OnViewAppearing` completes, so the title is set only on the first
        /// appearance.
        /// </summary>
        private bool _isFirstRun = true;
        
        private Command _loadContactsCommand;

        public ObservableCollection<Contact> Contacts
        {
            get { return _contacts; }
            set { SetProperty(ref _contacts, value); }
        }
        
        public ObservableCollection<Contact> FilteredContacts
        {
            get { return _filteredContacts; }
            set { SetProperty(ref _filteredContacts, value); }
        }

        /// <summary>
        /// Changing the text immediately rebuilds `FilteredContacts` from the full `Contacts` list.
        /// </summary>
        public string FilterCriteria
        {
            get { return _filterCriteria; }
            set
            {
                SetProperty(ref _filterCriteria, value);
                FilteredContacts = GetFilteredContacts(Contacts);
            }
        }

        public List<ContactStatus> ContactStatuses
        {
            get => _contactStatuses;
            set => SetProperty(ref _contactStatuses, value);
        }

        /// <summary>
        /// Like `FilterCriteria`, a new selection refilters the full list straight away.
        /// </summary>
        public ContactStatus SelectedContactStatus
        {
            get => _selectedContactStatus;
            set
            {
                SetProperty(ref _selectedContactStatus, value);
                FilteredContacts = GetFilteredContacts(Contacts);
            }
        }

        public Command LoadContactsCommand
        {
            get
            {
                // The can-execute check uses `IsBusy`, and `LoadContacts` repeats the same guard
                // for direct calls.
                return _loadContactsCommand ?? (_loadContactsCommand = new Command(LoadContacts, () => { return !IsBusy; }));
            }
        }

        public ContactType CrmContactType
        {
            get
            {
                if (!InputArgs.ContainsKey("ContactType"))
                    throw new ArgumentException("CrmContactType");

                return (ContactType) InputArgs["ContactType"];
            }
        }
        
        #region Backing fields
        
        private ObservableCollection<Contact> _contacts;
        private ObservableCollection<Contact> _filteredContacts;
        
        private string _filterCriteria = "";
        
        private List<ContactStatus> _contactStatuses;
        private ContactStatus _selectedContactStatus;
        
        #endregion

        public ContactsViewModel()
        {
            _contactService = IOC.Get<IContactService>();

            Contacts = new ObservableCollection<Contact>();
            
            // The "All" option has an empty `Id`, which `GetFilteredContacts` treats as no status
            // filter. Inserting it at index 0 puts it first, ahead of the statuses from
            // `GlobalService`.
            var emptyOption = new ContactStatus { Id = "", Name = "All" };
            var list = new List<ContactStatus>(GlobalService.ContactStatuses);
            list.Insert(0, emptyOption);
            ContactStatuses = list;
        }

        public override void Loaded()
        {
            base.Loaded();
        }

        public async void LoadContacts()
        {
            // prevent multiple calls
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                List<Contact> contacts;

                if (CrmContactType == ContactType.Imd)
                {
                    contacts = await _contactService.GetImdContacts();
                }
                else
                {
                    contacts = await _contactService.GetProspectContacts();
                }

                // A null result leaves the previous `Contacts` and `FilteredContacts` in place.
                if (contacts != null)
                {
                    Contacts = new ObservableCollection<Contact>(contacts);
                    FilteredContacts = GetFilteredContacts(contacts);
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                // On failure the full list is emptied, but `FilteredContacts` keeps its earlier
                // contents.
                Contacts = new ObservableCollection<Contact>();
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }

        /// <summary>
        /// Splits the filter text on spaces into lower-case words and keeps a contact if any word
        /// appears in its first or last name. For example, "ann sm" keeps both "Anna Lee" and "Bob
        /// Smith". With no words, every contact passes. A non-empty status id then keeps only
        /// matching contacts, sorted by first name. Otherwise the service order is kept.
        /// </summary>
        private ObservableCollection<Contact> GetFilteredContacts(IEnumerable<Contact> contacts)
        {
            var filters = FilterCriteria?.ToLower() ?? "";

            List<string> finalWords = new List<string>();
            // Splitting on single spaces yields empty entries for repeated spaces, which the loop
            // below drops.
            var afterSplit = filters.Trim().Split(' ');

            foreach (var word in afterSplit)
            {
                if (!String.IsNullOrEmpty(word.Trim()))
                {
                    finalWords.Add(word.Trim().ToLower());
                }
            }

            var result = contacts.Where(c =>
            {
                if (finalWords.Count() == 0)
                {
                    return true;
                }

                foreach (var f in finalWords)
                {
                    if (c.FirstName.ToLower().Contains(f) || c.LastName.ToLower().Contains(f))
                    {
                        return true;
                    }
                }

                return false;
            });

            if (!string.IsNullOrEmpty(SelectedContactStatus?.Id))
            {
                result =
                    result
                        .Where(a => a.ContactStatusID == SelectedContactStatus.Id)
                        .OrderBy(o => o.FirstName);
            }

            return new ObservableCollection<Contact>(result);
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            if (_isFirstRun)
            {
                // Later appearances keep whatever title is current.
                Title = CrmContactType == ContactType.Imd ? "Independent Marketing Directors" : "Prospects";
            }

            // Called on every appearance, so changes made on the detail or edit pages show when
            // the user comes back.
            LoadContacts();

            _isFirstRun = false;
        }

        public void GoToContactDetailsPage(Contact contact)
        {
            NavigateTo<ContactDetailsViewModel>(new Dictionary<string, object>
            {
                {"Contact", contact},
                {"ContactType", CrmContactType}
            });
        }
        
        public void AddContact()
        {
            // Navigation is queued through `FUtils` on the main thread with a zero delay instead
            // of running inline.
            FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromMilliseconds(0), () =>
            {
                FUtils.LatestContactType = CrmContactType;
                NavigateTo<EditContactViewModel>(new Dictionary<string, object>
                {
                    {"Contact", new Contact() {ContactId = Consts.DefaultId}},
                    {"ContactType", CrmContactType}
                });
            });
        }

        public void SelectContact()
        {
            FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromMilliseconds(0), () =>
            {
                NavigateTo<SelectDeviceContactViewModel>(new Dictionary<string, object>
                {
                    {"ContactType", CrmContactType}
                });
            });
        }

        public void AddImdContact()
        {
            NavigateTo<NewImdContactViewModel>(new Dictionary<string, object>
            {
                {"ContactType", CrmContactType}
            });
        }
    }
}
