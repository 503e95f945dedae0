/*
 * Lists the contacts in the device address book page by page so one can be picked as a new CRM
 * contact. On first appearance it checks or requests contacts permission, creates the address book
 * helper with a page size of 60 and loads the first page. More pages come from
 * LoadNextPageOfContacts, and changing Criteria clears the list and restarts paging with the new
 * filter. Each device contact is reduced to its first email, phone, address and organization, and
 * AddContact hands the chosen one to EditContactViewModel as a new contact.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Contacts;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
public class SelectDeviceContactViewModel : BaseViewModel
    {
        private IAddressBookHelper _addressBookHelper;
        /// <summary>
        /// Set once a page returns fewer contacts than PageSize; later LoadNextPageOfContacts calls
        /// then do nothing until a Criteria change resets it.
        /// </summary>
        private bool _fullLoaded;
        private string _criteria;

        public string Criteria
        {
            get => _criteria;
            set
            {
                SetProperty(ref _criteria, value);
                // Before the helper exists, a new Criteria value is only stored; OnViewAppearing
                // passes it to Reload later.
                if (_addressBookHelper != null)
                {
                    // Clearing the list, resetting _fullLoaded and reloading must come before the
                    // load, so the first page for the new filter fills an empty list. The load is
                    // skipped if IsBusy is set.
                    Contacts?.Clear();
                    _fullLoaded = false;
                    _addressBookHelper.Reload(_criteria);
                    LoadNextPageOfContacts();
                }
            }
        }
        
        private ObservableCollection<Contact> _contacts;

        public ObservableCollection<Contact> Contacts
        {
            get => _contacts;
            set => SetProperty(ref _contacts, value);
        }

        public ContactType ContactType
        {
            get
            {
                if (InputArgs.ContainsKey("ContactType"))
                    return (ContactType)InputArgs["ContactType"];
                else throw new ArgumentException("ContactType");
            }
        }

        private bool _isFirstRun = true;

        public SelectDeviceContactViewModel()
        {
            Contacts = new ObservableCollection<Contact>();
        }

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            Title = "Select Contact";
            // Only the first appearance asks for permission and loads contacts. When access is
            // denied, the method returns before _isFirstRun is cleared, so the next appearance
            // asks again.
            if (_isFirstRun)
            {
                IsBusy = true;
                bool accessAllowed = await CanAccessToContacts();
                IsBusy = false;
                if (!accessAllowed)
                {
                    Dialogs.Alert("User has denied this app access to their contacts", "Permission denied", "Close");
                    return;
                }

                // The helper is created once and then reused across Criteria changes and later
                // appearances.
                if (_addressBookHelper == null)
                {
                    _addressBookHelper = IOC.Get<IAddressBookHelper>();
                    _addressBookHelper.Reload(_criteria);
                    _addressBookHelper.PageSize = 60;
                }
                LoadNextPageOfContacts();
            }

            _isFirstRun = false;
        }

        public void AddContact(Contact selectedContact)
        {
            // Marks the picked contact as not stored, so EditContactViewModel treats it as new and
            // asks for confirmation before saving.
            selectedContact.ContactId = Consts.DefaultId;
            FUtils.LatestContactType = ContactType;
            NavigateTo<EditContactViewModel>(new Wapps.Core.Dictionary
                                             {
                                                 { "Contact", selectedContact },
                                                 { "ContactType", ContactType },
                                                 { "RemoveSource", true}
                                             });
        }

        public void LoadNextPageOfContacts()
        {
            // The IsBusy check stops a second page load from starting while one is running.
            if (IsBusy)
                return;
            if (_fullLoaded)
                return;
            try
            {
                IsBusy = true;
                var contacts = _addressBookHelper.GetNextPageOfContacts();
                foreach(IContact contact in contacts)
                {
                    // Only the first address, email, phone and organization are kept, and missing
                    // ones leave those fields null; the phone is reduced with GetPhoneDigits.
                    var address = contact.Addresses.FirstOrDefault();
                    Contacts.Add(new Contact
                    {
                        FirstName = contact.FirstName,
                        LastName = contact.LastName,
                        Email = contact.Emails.FirstOrDefault()?.Address,
                        Phone = contact.Phones.FirstOrDefault()?.Number.GetPhoneDigits(),
                        Address1 = address?.StreetAddress,
                        City = address?.City,
                        State = address?.Region,
                        ZipCode = address?.PostalCode,
                        CompanyName = contact.Organizations.FirstOrDefault()?.Name
                    });
                }
                IsBusy = false;
                // The change to Contacts is announced once, after the whole page has been added.
                NotifyPropertyChanged(@"Contacts");
                // A short page means the address book is used up: with a page size of 60, a book
                // of 45 contacts finishes after the first page, while exactly 60 needs one more
                // fetch that returns fewer before paging stops.
                if (contacts.Count < _addressBookHelper.PageSize)
                    _fullLoaded = true;
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, e);
            }
        }

        /// <summary>
        /// Checks the current status first and prompts only when it is not already granted; any
        /// result other than Granted, or an exception, counts as no access.
        /// </summary>
        private async Task<bool> CanAccessToContacts()
        {
            try
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Contacts);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Contacts);
                    status = results[Plugin.Permissions.Abstractions.Permission.Contacts];
                }
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    return false;
                return true;
            }
            catch(Exception e)
            {
                ExceptionsManager.Manage(this, e);
                return false;
            }
        }
    }
}
