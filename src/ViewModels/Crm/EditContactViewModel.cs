/*
 * Edits a Contact passed in through InputArgs, which may be new or already stored, using a Form of
 * validated string fields. The constructor builds the fields and the Form, and OnViewAppearing
 * then copies the incoming Contact into them, turning state and status ids into their display
 * names. SaveCommand runs SaveContact, which validates the input, asks once for confirmation when
 * the contact is new, builds a fresh Contact from the field values and sends it to the contact
 * service as an add or a save. On success it opens the details page for a new contact or goes back
 * for an edited one; on failure it shows a toast.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
public class EditContactViewModel : BaseViewModel
    {
        private IContactService _contactService;
        /// <summary>
        /// Set to true once the user accepts the storage confirmation, or from the start when
        /// editing an existing contact, so the dialog appears at most once while the page is alive.
        /// </summary>
        private bool _savingConfirmed;
        /// <summary>
        /// Decided in OnViewAppearing from the contact id; it picks AddContact or SaveContact on
        /// the service and chooses the navigation after a successful save.
        /// </summary>
        private bool _isNew;
        private System.Windows.Input.ICommand _saveCommand;
        /// <summary>
        /// Read from InputArgs on every access rather than cached, and throws ArgumentException
        /// when the caller passed no "Contact", so it is only usable once navigation args are set,
        /// as in OnViewAppearing and the save path.
        /// </summary>
        public Contact Contact
        {
            get
            {
                if(InputArgs.ContainsKey("Contact"))
                    return (Contact) InputArgs["Contact"];
                else throw new ArgumentException("Contact");
            }
        }

        /// <summary>
        /// Passed through unchanged into the saved contact and into the details page args; throws
        /// the same way as Contact when the key is missing.
        /// </summary>
        public ContactType ContactType
        {
            get
            {
                if(InputArgs.ContainsKey("ContactType"))
                    return (ContactType) InputArgs["ContactType"];
                else throw new ArgumentException("ContactType");
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                // Created lazily on first read and then reused; the async lambda lets the command
                // start SaveContact without blocking the caller.
                return _saveCommand ?? (_saveCommand = new Xamarin.Forms.Command(async () => { await SaveContact(); }));
            }
        }

        public Form Form { get; set; }

        public Field<string> FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public Field<string> LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public Field<string> Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public Field<string> Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        public Field<string> Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public Field<string> City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }

        public Field<string> State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }
        public Field<string> ContactStatus
        {
            get => _contactStatus;
            set => SetProperty(ref _contactStatus, value);
        }
        public Field<string> ZipCode
        {
            get => _zipCode;
            set => SetProperty(ref _zipCode, value);
        }
        public Field<string> Company
        {
            get => _company;
            set => SetProperty(ref _company, value);
        }

        /// <summary>
        /// The fields are created here, before OnViewAppearing fills in their values, so bindings
        /// see non-null Field objects from the start.
        /// </summary>
        public EditContactViewModel()
        {
            _contactService = IOC.Get<IContactService>();
            LoadFormItems();
        }
        
        private Field<string> _firstName;
        private Field<string> _lastName;
        private Field<string> _email;
        private Field<string> _phone;
        private Field<string> _address;
        private Field<string> _city;
        private Field<string> _state;
        private Field<string> _contactStatus;
        private Field<string> _zipCode;
        private Field<string> _company;

        protected void LoadFormItems()
        {
            FirstName = new Field<string>
            {
                Title = "First Name",
                Rules = Rules.Create().Required().Regex(GlobalService.RegExps.PersonName)
            };
            LastName = new Field<string>
            {
                Title = "Last Name",
                Rules = Rules.Create().Required().Regex(GlobalService.RegExps.PersonName)
            };
            Email = new Field<string>
            {
                Title = "Email",
                Rules = Rules.Create().Regex(GlobalService.RegExps.Email)
            };
            Phone = new Field<string>
            {
                Title = "Phone",
                Rules = Rules.Create().Regex(GlobalService.RegExps.Phone)
            };
            // Calls VMUtils.FormatPhoneField on every change of the phone value, so the field
            // keeps the formatted layout as it is edited.
            Phone.ValueChanged += (sender, e) => VMUtils.FormatPhoneField(Phone);
            Address = new Field<string>
            {
                Title = "Address",
                Rules = Rules.Create().Regex(GlobalService.RegExps.StreetAddress)
            };

            City = new Field<string>
            {
                Title = "City",
                Rules = Rules.Create().Regex(GlobalService.RegExps.City)
            };

            // Offers GlobalService.States as choices and holds the chosen state's Name; the
            // conversion to and from the state Id happens in OnViewAppearing and
            // StoreValuesAndSaveOnApi.
            State = new Field<string>
            {
                Title = "State",
                Options = GlobalService.States,
                Rules = Rules.Create()
            };

            ZipCode = new Field<string>
            {
                Title = "Zip Code",
                Rules = Rules.Create().Regex(GlobalService.RegExps.ZipCode)
            };

            Company = new Field<string>
            {
                Title = "Company",
                Rules = Rules.Create().Custom(field =>
                {
                    if (string.IsNullOrEmpty(Company.Value))
                        return null;
                    var length = Company.Value.Length;
                    if (length > 50)
                        return new FieldErrorResult("Company", "is too large");
                    if (length < 3)
                        return new FieldErrorResult("Company", "is too short");
                    return null;
                })
            };

            ContactStatus = new Field<string>
            {
                Title = "Status",
                Options = GlobalService.ContactStatuses,
                Rules = Rules.Create()
            };
            // Puts all ten fields into one Form so ValidateAndShowErrors can check them with a
            // single Form.Validate call.
            Form = new Form
            {
                Fields = new System.Collections.Generic.List<Field>
                {
                    FirstName, LastName, Email,Phone,Address,City,State,
                    ZipCode,Company,ContactStatus
                }
            };
        }

        /// <summary>
        /// Per-field rule errors are reported first, and the cross-field email-or-phone check runs
        /// only when every field passes, so each attempt shows one kind of error. A whitespace-only
        /// email counts as missing, while the phone must be truly empty to count as missing.
        /// </summary>
        public bool ValidateAndShowErrors()
        {
            var fieldErrorResults = Form.Validate();
            if (fieldErrorResults.Count > 0)
            {
                SetValidationResults(fieldErrorResults);
                return false;
            }
            else if (string.IsNullOrEmpty(Phone.Value) && string.IsNullOrWhiteSpace(Email.Value))
            {
                SetValidationResult(new ErrorResult("Email or Phone required"));
                return false;
            }

            return true;
        }
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // A ContactId equal to Consts.DefaultId marks a contact that is not yet stored;
            // SelectDeviceContactViewModel sets this on contacts picked from the device.
            _isNew = Contact.ContactId == Consts.DefaultId;
            // Existing contacts skip the confirmation dialog in SaveContact.
            _savingConfirmed = !_isNew;
            Title = _isNew ? "New Contact" : "Edit Contact";
            FirstName.Value = Contact.FirstName;
            LastName.Value = Contact.LastName;
            Email.Value = Contact.Email;
            // When the source phone is empty, the field is left as it is instead of formatting an
            // empty string.
            if (!string.IsNullOrEmpty(Contact.Phone))
                Phone.Value = VMUtils.ApplyPhoneFormat(Contact.Phone);
            Address.Value = Contact.Address1;
            City.Value = Contact.City;
            Company.Value = Contact.CompanyName;
            // Contact stores the state Id while the field shows its Name, so a stored Id with no
            // match in GlobalService.States clears the field to null.
            if(!string.IsNullOrEmpty(Contact.State))
            {
                State state = GlobalService.States.FirstOrDefault(s => s.Id == Contact.State);
                State.Value = state == null ? null : state.Name;
            }
            ZipCode.Value = Contact.ZipCode;
            // When no status is stored, the first entry of GlobalService.ContactStatuses is
            // preselected as the default.
            if (!string.IsNullOrEmpty(Contact.ContactStatusID))
                ContactStatus.Value = GlobalService.ContactStatuses.FirstOrDefault(a => a.Id == Contact.ContactStatusID)?.Name;
            else
                ContactStatus.Value = GlobalService.ContactStatuses.FirstOrDefault().Name;
        }

        /// <summary>
        /// Validation runs before the dialog, so invalid input never triggers the confirmation.
        /// Declining leaves _savingConfirmed false, and the next save asks again.
        /// </summary>
        private async Task SaveContact()
        {
            if (!ValidateAndShowErrors())
                return;
            if (_savingConfirmed)
                await StoreValuesAndSaveOnApi();
            else if (await Dialogs.ConfirmAsync("Provided user info will be stored by ZalveTo.", "Confirmation", "yes", "no"))
            {
                _savingConfirmed = true;
                await StoreValuesAndSaveOnApi();
            }
        }

        private async Task StoreValuesAndSaveOnApi()
        {
            // Builds a new Contact rather than changing the one passed in, so this method leaves
            // the object in InputArgs as it was.
            var contact = new Contact();
            // ContactId is copied only when editing; a new contact goes to AddContact without the
            // incoming id.
            if(!_isNew)
                contact.ContactId = Contact.ContactId;
            // The identifiers and thumbnail are not editable on this page and are carried over
            // from the incoming contact.
            contact.ContactIMDNum = Contact.ContactIMDNum;
            contact.ImdNum = Contact.ImdNum;
            contact.ThumbNail = Contact.ThumbNail;
            contact.FirstName = FirstName.Value;
            contact.LastName = LastName.Value;
            contact.Email = Email.Value;
            contact.Phone = Phone.Value;          
            contact.Address1 = Address.Value;
            contact.City = City.Value;
            contact.CompanyName = Company.Value;
            // Turns the selected state Name back into its Id; an empty selection leaves
            // contact.State unset.
            if (!string.IsNullOrEmpty(State.Value))
            {
                State state = GlobalService.States.First(s => s.Name == State.Value);
                contact.State = state.Id;
            }
            // In the same way, turns the selected status Name back into ContactStatusID.
            if (!string.IsNullOrEmpty(ContactStatus.Value))
            {
                ContactStatus status = GlobalService.ContactStatuses.FirstOrDefault(s => s.Name == ContactStatus.Value);
                contact.ContactStatusID = status.Id;
            }
            contact.ZipCode = ZipCode.Value;
            contact.ContactType = ContactType;
            await SaveOnApi(contact);
        }

        private async Task SaveOnApi(Contact contact)
        {
            try
            {
                IsBusy = true;
                // The service returns the stored contact in Item1 on success, or a null Item1 with
                // a message in Item2; the _isNew flag picks which service call is made.
                Tuple<Contact, string> response = _isNew ? await _contactService.AddContact(contact) : await _contactService.SaveContact(contact);
                if(response.Item1 != null)
                {
                    var savedContact = response.Item1;
                    // Before the returned contact is passed on, its State is replaced with the Id
                    // derived from the currently selected state name.
                    savedContact.State = VMUtils.GetStateId(State.Value);
                    GoToContactDetailsPage(savedContact, ContactType);
                }
                else
                    Dialogs.Toast(new Acr.UserDialogs.ToastConfig(
                        string.Format("Cannot add this contact: {0}", response.Item2))
                        .SetDuration(TimeSpan.FromSeconds(6)));
                // IsBusy is cleared in both the try and the catch, so the busy indicator is turned
                // off after an exception as well.
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, e);
                Dialogs.Toast(new Acr.UserDialogs.ToastConfig("Cannot save contact.")
                            .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        /// <summary>
        /// The args are also stored in Core.Utils.PageArgs. A new contact opens
        /// ContactDetailsViewModel with an extra RemoveSource flag, while an edited one just
        /// returns to the previous page.
        /// </summary>
        private void GoToContactDetailsPage(Contact contact, ContactType type)
        {
            var args = new Wapps.Core.Dictionary
            {
                { "Contact", contact },
                { "ContactType", type }                
            };
            Core.Utils.PageArgs = args;
            if (_isNew)
            {
                args.Add("RemoveSource", true);             
                NavigateTo<ContactDetailsViewModel>(args);
            }
            else
                NavigateBack();
        }        
    }
}
