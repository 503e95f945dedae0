/*
 * Wizard step that collects the applicant's personal details. The constructor builds one Field per
 * input with its title, required mark and chained rules. It attaches handlers that reformat the
 * SSN and phone fields on every value change, then registers all seventeen fields in one Form.
 * ValidateAndShowErrors runs every rule in that Form and passes any failures to the view. Save
 * then copies the values onto the current application, turning the state choice into an id and a
 * missing birth date into DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Xamarin.Forms;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;

namespace ZalveTo.Recruitment.ViewModels.Application
{
    public class PersonalViewModel : BaseViewModel, IWizardStep
    {
        #region Private members
        private Field<string> _firstName;
        private Field<string> _middleName;
        private Field<string> _lastName;
        private Field<string> _email;
        private Field<string> _emailVerify;
        private Field<string> _address;
        private Field<string> _city;
        private Field<string> _state;
        private Field<string> _ssn;
        private Field<string> _businessName;
        private Field<string> _zipCode;
        private Field<string> _occupation;
        private Field<string> _homePhone;
        private Field<string> _cellPhone;
        private Field<string> _businessPhone;
        private Field<string> _faxPhone;
        /// <summary>
        /// Untyped Field, because it holds a DateTime and carries MinValue and MaxValue bounds.
        /// </summary>
        private Field _dateOfBirth;
        #endregion

        #region Public properties
        /// <summary>
        /// Only the fields listed in this Form are checked by ValidateAndShowErrors.
        /// </summary>
        public Form Form { get; set; }
        public bool IsValidForm { get; set; }
        public bool IsStepVisible { get; set; }
        public Field<string> FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }
        public Field<string> MiddleName
        {
            get { return _middleName; }
            set { SetProperty(ref _middleName, value); }
        }
        public Field<string> LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }
        public Field<string> Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }
        public Field<string> EmailVerify
        {
            get { return _emailVerify; }
            set { SetProperty(ref _emailVerify, value); }
        }
        /// <summary>
        /// Returns the e-mail value as text; an empty value gives an empty string.
        /// </summary>
        public string TextEmail
        {
            get
            {
                if (Email.Value.ToString() == "")
                {
                    return "";
                }
                return Email.Value.ToString();
            }
        }
        /// <summary>
        /// Same as TextEmail, but for the confirmation field.
        /// </summary>
        public string TextEmailVerify
        {
            get
            {
                if (EmailVerify.Value.ToString() == "")
                {
                    return "";
                }
                return EmailVerify.Value.ToString();
            }
        }
        public Field<string> Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }
        public Field<string> City
        {
            get { return _city; }
            set { SetProperty(ref _city, value); }
        }
        public Field<string> State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }
        public Field<string> SSN
        {
            get { return _ssn; }
            set { SetProperty(ref _ssn, value); }
        }
        public Field<string> BusinessName
        {
            get { return _businessName; }
            set { SetProperty(ref _businessName, value); }
        }
        public Field<string> ZipCode
        {
            get { return _zipCode; }
            set { SetProperty(ref _zipCode, value); }
        }
        public Field<string> Occupation
        {
            get { return _occupation; }
            set { SetProperty(ref _occupation, value); }
        }
        public Field<string> HomePhone
        {
            get { return _homePhone; }
            set { SetProperty(ref _homePhone, value); }
        }
        public Field<string> CellPhone
        {
            get { return _cellPhone; }
            set { SetProperty(ref _cellPhone, value); }
        }
        public Field<string> BusinessPhone
        {
            get { return _businessPhone; }
            set { SetProperty(ref _businessPhone, value); }
        }
        public Field<string> FaxPhone
        {
            get { return _faxPhone; }
            set { SetProperty(ref _faxPhone, value); }
        }
        public Field DateOfBirth
        {
            get { return _dateOfBirth; }
            set { SetProperty(ref _dateOfBirth, value); }
        }
        #endregion

        #region Constructor
        public PersonalViewModel()
        {
            // The step is shown by default; nothing in this class hides it.
            IsStepVisible = true;
            // At most 15 characters, must match the shared name pattern, and must not be empty.
            FirstName = new Field<string>
            {
                Title = "First Name",
                RequiredMark = true,
                Rules = Rules.Create()
                    .MaxCharacters(15)
                    .Regex(GlobalService.RegExps.Name)
                    .Required(),
                Value = "",
            };
            // Optional field. Besides the 15-character limit, only a one-character value gets an
            // extra check.
            MiddleName = new Field<string>
            {
                Title = "Middle Name",
                Rules = Rules.Create()
                    .MaxCharacters(15)
                    .Custom((field) =>
                    {
                        string v = field.Value as string;
                        // A null middle name passes the custom rule.
                        if (v == null) return null;

                        // A single character must be a letter: "J" passes and "3" fails. Longer
                        // values such as "Jo" skip this check.
                        if (v.Length == 1)
                        {
                            if (!Regex.IsMatch(v, "^[a-zA-Z]+$")) return new FieldErrorResult("Middle Name", "is invalid");
                        }
                        
                        return null;
                    }),
                Value = "",
            };
            LastName = new Field<string>
            {
                Title = "Last Name",
                RequiredMark = true,
                Rules = Rules.Create()
                    .MaxCharacters(15)
                    .Regex(GlobalService.RegExps.Name)
                    .Required(),
                Value = "",
            };
            // No initial Value is set, unlike the name fields.
            SSN = new Field<string>
            {
                Title = "SSN",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required()
                    .Regex(GlobalService.RegExps.SSN),
            };
            // Each change is passed back through the SSN formatter, so the stored value is always
            // the formatted one.
            SSN.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatSSNField(SSN);
            };
            // Not required: allowed up to 30 characters and must match the business-name pattern.
            BusinessName = new Field<string>
            {
                Title = "Business Name",
                Rules = Rules.Create()
                    .MaxCharacters(30)
                    .Regex(GlobalService.RegExps.Businessname),
                Value = "",
             };
            Address = new Field<string>
            {
                Title = "Address",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required()
                    .Regex(GlobalService.RegExps.StreetAddress),
            };
            City = new Field<string>
            {
                Title = "City",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required()
                    .Regex(GlobalService.RegExps.City),
            };
            // Choices come from GlobalService.States; Save turns the chosen value into an id.
            State = new Field<string>
            {
                Title = "State",
                Options = GlobalService.States,
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required(),
            };
            ZipCode = new Field<string>
            {
                Title = "Zip Code",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required()
                    .Regex(GlobalService.RegExps.ZipCode),
            };
            // The only required phone; cell, business and fax are checked against the pattern but
            // may be left out.
            HomePhone = new Field<string>
            {
                Title = "Home Phone",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required()
                    .Regex(GlobalService.RegExps.Phone),
            };
            // Reformats on every change, like the SSN field; the other phone fields below do the
            // same.
            HomePhone.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatPhoneField(HomePhone);
            };
            CellPhone = new Field<string>
            {
                Title = "Cell Phone",
                Rules = Rules.Create()
                    .Regex(GlobalService.RegExps.Phone),
            };
            CellPhone.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatPhoneField(CellPhone);
            };
            BusinessPhone = new Field<string>
            {
                Title = "Business Phone",
                Rules = Rules.Create()
                    .Regex(GlobalService.RegExps.Phone),
            };
            BusinessPhone.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatPhoneField(BusinessPhone);
            };
            FaxPhone = new Field<string>
            {
                Title = "Fax Phone",
                Rules = Rules.Create()
                    .Regex(GlobalService.RegExps.Phone),
            };
            FaxPhone.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatPhoneField(FaxPhone);
            };
            // An empty rule set, so any value, including none, passes.
            Occupation = new Field<string>
            {
                Title = "Occupation",
                Rules = Rules.Create(),
            };
            Email = new Field<string>
            {
                Title = "Email",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required()
                    .Regex(GlobalService.RegExps.Email),
            };
            // Must be present and exactly equal to Email as text.
            EmailVerify = new Field<string>
            {
                Title = "Confirm Email",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required()
                    .Custom((field) =>
                    {
                        // If either value is null, the match fails even when both are null.
                        if (field.Value == null || Email.Value == null)
                            return new FieldErrorResult(field.Title, $"should match Email");
                        if (field.Value.ToString() != Email.Value.ToString())
                        {
                            return new FieldErrorResult(field.Title, $"should match Email");
                        }
                        else
                        {
                            return null;
                        }
                    }),
            };

            // Allowed range runs from January 1 of the year 90 years back to exactly 18 years
            // before now. For current year Y, the earliest date is January 1 of Y-90.
            DateOfBirth = new Field
            {
                Title = "Date of Birth",
                RequiredMark = true,
                Rules = Rules.Create()
                    .Required(),
                MinValue = new DateTime(DateTime.Now.Year - 90, 1, 1),
                MaxValue = DateTime.Now.AddYears(-18),
                
            };
            // Only on iOS is the picker preset to 25 years ago; other platforms start with no
            // value.
            if (Device.RuntimePlatform == "iOS")
            {
                DateOfBirth.Value = DateTime.Now.AddYears(-25);
            }
            Form = new Form
            {
                Fields = new List<Field>
                {
                    FirstName, MiddleName, LastName, SSN, BusinessName, Address, City, State, ZipCode, HomePhone, CellPhone, BusinessPhone, FaxPhone, Occupation, Email, EmailVerify, DateOfBirth
                }
            };
        }
        #endregion
        #region Public methods
        public bool ValidateAndShowErrors()
        {
            // Reset on each call, so an earlier failure does not stick once the errors are fixed.
            IsValidForm = true;
            List<ValidationResult> fieldsErrors = Form.Validate();
            if (fieldsErrors.Count > 0)
            {
                // All failing fields are reported at once, not just the first.
                SetValidationResults(fieldsErrors);
                IsValidForm = false;
            }

            return IsValidForm;
        }
        public void Save()
        {
            Core.Domain.Application app = ApplicationService.CurrentApplication;
            app.FirstName = FirstName.Value;
            app.LastName = LastName.Value;
            app.Email = Email.Value;
            app.Address = Address.Value;
            app.City = City.Value;
            // Stored as an id from VMUtils.GetStateId, not as the displayed value.
            app.State = VMUtils.GetStateId(State.Value);
            app.SSN = SSN.Value;

            app.MiddleName = MiddleName.Value;
            app.Occupation = Occupation.Value;
            app.BusinessName = BusinessName.Value;
            app.HomePhone = HomePhone.Value;
            app.BusinessPhone = BusinessPhone.Value;
            app.FaxPhone = FaxPhone.Value;
            app.CellPhone = CellPhone.Value;
            app.ZipCode = ZipCode.Value;
            // A null date is stored as DateTime.MinValue; any other value is cast to DateTime.
            app.DateOfBirth = (DateOfBirth.Value == null ? DateTime.MinValue : (DateTime)DateOfBirth.Value);
        }
        #endregion
    }
}
