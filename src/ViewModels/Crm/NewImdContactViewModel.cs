/*
 * Looks up a contact by IMD number and opens its details page. ImdNumber reformats itself on every
 * set into upper case, with dashes after the third and fifth characters, cut to at most 11
 * characters. AddCommand validates the number, calls ImdLookup on the contact service, and either
 * opens the found contact or shows the message returned by the service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
public class NewImdContactViewModel : BaseViewModel
    {
        private IContactService _contactService;
        /// <summary>
        /// Stays empty until the user types, and Validate treats empty as missing.
        /// </summary>
        private string _imdNumber = string.Empty;
        private System.Windows.Input.ICommand _addCommand;
        
        public ContactType ContactType
        {
            get
            {
                if (InputArgs.ContainsKey("ContactType"))
                    return (ContactType)InputArgs["ContactType"];
                else throw new ArgumentException("ContactType");
            }
        }

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new Command(async () => { await LookupForImd(); }));
            }
        }

        /// <summary>
        /// Setting the value stores it, and then FormatUserNumber may assign the formatted text
        /// back through this same setter. That nested set formats again and stops once the text is
        /// already in form.
        /// </summary>
        public string ImdNumber
        {
            get => _imdNumber;
            set
            {
                SetProperty(ref _imdNumber, value);
                FormatUserNumber();
            }
        }

        public NewImdContactViewModel()
        {
            _contactService = IOC.Get<IContactService>();
            Title = "New IMD Contact";
        }

        private async Task LookupForImd()
        {
            var validationResult = Validate();
            if(validationResult.Count > 0)
            {
                SetValidationResults(validationResult);
                return;
            }
            try
            {
                IsBusy = true;
                // Item1 holds the found contact; otherwise it is null and the message in Item2 is
                // shown as an alert.
                Tuple<Contact, string> lookup = await _contactService.ImdLookup(ImdNumber);
                if(lookup.Item1 != null)
                    GoToContactDetailsPage(lookup.Item1, ContactType);
                else
                    Dialogs.Alert(string.Format("{0}", lookup.Item2));
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, e);
                Dialogs.Alert("Cannot add this IMD contact.");
            }
        }

        private void GoToContactDetailsPage(Contact contact, ContactType type)
        {
            // Passes RemoveSource together with the contact and its type to the details page.
            NavigateTo<ContactDetailsViewModel>(new Wapps.Core.Dictionary
            {
                { "Contact", contact },
                { "ContactType", type },
                { "RemoveSource", true}
            });
        }

        private List<ValidationResult> Validate()
        {
            var result = new List<ValidationResult>();
            // Empty input is reported as required; otherwise User.IMDIsValid decides. Only one
            // error is ever returned.
            if (string.IsNullOrEmpty(ImdNumber))
                result.Add(new FieldErrorResult(Localize(@"IMD Number"), Localize(@"is required")));
            else if (!User.IMDIsValid(ImdNumber))
                result.Add(new FieldErrorResult(Localize(@"IMD Number"), Localize(@"is invalid")));
            return result;
        }

        /// <summary>
        /// Worked examples: "abc12" becomes "ABC12", then, having length 5, gets a dash at index 3
        /// and becomes "ABC-12". "abc12345678" becomes "ABC-12345678", then "ABC-12-345678" with 13
        /// characters, and is then cut to "ABC-12-3456".
        /// </summary>
        private void FormatUserNumber()
        {
            var formatedNumber = ImdNumber.ToUpper();
            formatedNumber = formatedNumber.Replace("-", "");
            formatedNumber = formatedNumber.Replace(" ", "");
            if (formatedNumber.Length >= 4)
                formatedNumber = formatedNumber.Insert(3, "-");
            if (formatedNumber.Length >= 7)
                formatedNumber = formatedNumber.Insert(6, "-");
            if (formatedNumber.Length >= 12)
                formatedNumber = formatedNumber.Substring(0, 11);
            // Assigns only when the text changed, which ends the back-and-forth between the setter
            // and this method.
            if (ImdNumber != formatedNumber)
                ImdNumber = formatedNumber;
        }
    }
}
