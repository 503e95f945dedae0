/*
 * Collects the applicant's residence, identification, employment, income and contact details as
 * one wizard step, and turns them into a CaricoApplication on the current application. The
 * constructor builds every Field with its title, option list and rules, and groups them into Form.
 * ValidateAndShowErrors checks Form and hands any errors to the base view model. Save then reads
 * each field's text, converts numbers, maps chosen option texts back to ids through VMUtils, and
 * replaces the application's CaricoApplication. Option lists come from
 * ApplicationService.CurrentApplication and GlobalService, so those must be ready before this view
 * model is created.
 */
using System.Collections.Generic;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.ViewModels;
using QUABETO.Recruitment.Core;
using QUABETO.Recruitment.Core.APICalls;
using QUABETO.Recruitment.Core.Domain;
using QUABETO.Recruitment.Core.Extensions;
using QUABETO.Recruitment.Core.Services;
using Xamarin.Forms;

namespace QUABETO.Recruitment.Core.ViewModels.Application
{
    public class FinancingApplicationViewModel : BaseViewModel, IWizardStep
    {
        /// <summary>
        /// Fields and Form exist as soon as the object is constructed, so bindings and validation
        /// can run at once; the step always starts out visible.
        /// </summary>
        public FinancingApplicationViewModel()
        {
            InitializeFormFields();
            IsStepVisible = true;
        }

        /// <summary>
        /// Holds the same Field instances that the properties return. Validating Form therefore
        /// checks the values the user edits through those properties.
        /// </summary>
        public Form Form { get; set; }

        /// <summary>
        /// Written by ValidateAndShowErrors, which resets it on every call.
        /// </summary>
        public bool IsValidForm { get; set; }

        public bool IsStepVisible { get; set; }

        #region "Fields"

        /// <summary>
        /// Backing stores for the bindable fields below. Each holds a Field whose Value is the raw
        /// text entered or chosen, even for numeric answers.
        /// </summary>
        private Field<string> _livingStatus;

        private Field<string> _numberOfYears;

        private Field<string> _numberOfMonths;

        private Field<string> _driversLicence;

        private Field<string> _state;

        private Field<string> _employerName;

        private Field<string> _employerAddress;

        private Field<string> _employerCity;

        private Field<string> _employerState;

        private Field<string> _employerZipCode;

        private Field<string> _numberOfYearsEmployed;

        private Field<string> _numberOfMonthsEmployed;

        private Field<string> _businessPhone;

        private Field<string> _occupation;

        private Field<string> _salary;

        private Field<string> _salaryPer;

        private Field<string> _bestTimeReached;

        private Field<string> _bestPlaceReached;

        /// <summary>
        /// Assigning a new Field through any of these setters does not update Form, which keeps the
        /// instance created in InitializeFormFields. Handlers attached there, such as the phone
        /// formatting, also stay with the old instance.
        /// </summary>
        public Field<string> LivingStatus
        {
            get
            {
                return _livingStatus;
            }
            set
            {
                SetProperty(ref _livingStatus, value);
            }
        }

        public Field<string> NumberOfYears
        {
            get
            {
                return _numberOfYears;
            }
            set
            {
                SetProperty(ref _numberOfYears, value);
            }
        }

        public Field<string> NumberOfMonths
        {
            get
            {
                return _numberOfMonths;
            }
            set
            {
                SetProperty(ref _numberOfMonths, value);
            }
        }

        public Field<string> DriversLicence
        {
            get
            {
                return _driversLicence;
            }
            set
            {
                SetProperty(ref _driversLicence, value);
            }
        }

        public Field<string> State
        {
            get
            {
                return _state;
            }
            set
            {
                SetProperty(ref _state, value);
            }
        }

        public Field<string> EmployerName
        {
            get
            {
                return _employerName;
            }
            set
            {
                SetProperty(ref _employerName, value);
            }
        }

        public Field<string> EmployerAddress
        {
            get
            {
                return _employerAddress;
            }
            set
            {
                SetProperty(ref _employerAddress, value);
            }
        }

        public Field<string> EmployerCity
        {
            get
            {
                return _employerCity;
            }
            set
            {
                SetProperty(ref _employerCity, value);
            }
        }

        public Field<string> EmployerState
        {
            get
            {
                return _employerState;
            }
            set
            {
                SetProperty(ref _employerState, value);
            }
        }

        public Field<string> EmployerZipCode
        {
            get
            {
                return _employerZipCode;
            }
            set
            {
                SetProperty(ref _employerZipCode, value);
            }
        }

        public Field<string> NumberOfYearsEmployed
        {
            get
            {
                return _numberOfYearsEmployed;
            }
            set
            {
                SetProperty(ref _numberOfYearsEmployed, value);
            }
        }

        public Field<string> NumberOfMonthsEmployed
        {
            get
            {
                return _numberOfMonthsEmployed;
            }
            set
            {
                SetProperty(ref _numberOfMonthsEmployed, value);
            }
        }

        public Field<string> BusinessPhone
        {
            get
            {
                return _businessPhone;
            }
            set
            {
                SetProperty(ref _businessPhone, value);
            }
        }

        public Field<string> Occupation
        {
            get
            {
                return _occupation;
            }
            set
            {
                SetProperty(ref _occupation, value);
            }
        }

        public Field<string> Salary
        {
            get
            {
                return _salary;
            }
            set
            {
                SetProperty(ref _salary, value);
            }
        }

        public Field<string> SalaryPer
        {
            get
            {
                return _salaryPer;
            }
            set
            {
                SetProperty(ref _salaryPer, value);
            }
        }

        public Field<string> BestTimeReached
        {
            get
            {
                return _bestTimeReached;
            }
            set
            {
                SetProperty(ref _bestTimeReached, value);
            }
        }

        public Field<string> BestPlaceReached
        {
            get
            {
                return _bestPlaceReached;
            }
            set
            {
                SetProperty(ref _bestPlaceReached, value);
            }
        }

        #endregion "Fields"

        #region "Protected"

        /// <summary>
        /// Builds all eighteen fields and then Form, in that order, because Form's list captures
        /// the instances that exist when it is created. Every field is marked required. Some fields
        /// add length or pattern rules taken from GlobalService.RegExps.
        /// </summary>
        protected void InitializeFormFields()
        {
            // Options are display texts from the current application; Save maps the chosen text
            // back to an id with VMUtils.GetLivingStatusId.
            LivingStatus = new Field<string>
            {
                Title = "Current living status",
                Options = ApplicationService.CurrentApplication.GetLivingStatusList(),
                RequiredMark = true,
                Rules = Rules.Create()
                            .Required()
            };

            // Only presence is checked here; Save turns the text into a number with ToInt.
            NumberOfYears = new Field<string>
            {
                Title = "Number of years at current residence",
                RequiredMark = true,
                Rules = Rules.Create()
                            .Required()
            };

            // Besides being required, input is capped at 11 characters, unlike the years field
            // above.
            NumberOfMonths = new Field<string>
            {
                Title = "Number of months at current residence",
                RequiredMark = true,
                Rules = Rules.Create()
                                .MaxCharacters(11)
                                .Required()
            };

            DriversLicence = new Field<string>
            {
                Title = "Drivers lisence or state I.D.",
                RequiredMark = true,
                Rules = Rules.Create()
                                .Required()
            };

            // The same state list feeds this field and EmployerState. Save resolves both chosen
            // names to ids through VMUtils.GetStateId.
            State = new Field<string>
            {
                Title = "State",
                Options = GlobalService.States,
                RequiredMark = true,
                Rules = Rules.Create()
                                .Required()
            };

            // The only field given a starting Value; its rules combine a 25-character cap with the
            // name pattern.
            EmployerName = new Field<string>
            {
                Title = "Employer name or self employed",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .MaxCharacters(25)
                                    .Regex(GlobalService.RegExps.Name)
                                    .Required(),
                Value = ""
            };

            // Address, city and zip code each pair Required with a pattern from
            // GlobalService.RegExps, so their text must match that expression as well as be
            // present.
            EmployerAddress = new Field<string>
            {
                Title = "Employer address",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
                                    .Regex(GlobalService.RegExps.StreetAddress)
            };

            EmployerCity = new Field<string>
            {
                Title = "Employer city",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
                                    .Regex(GlobalService.RegExps.City)
            };

            EmployerState = new Field<string>
            {
                Title = "Employer state",
                Options = GlobalService.States,
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
            };

            EmployerZipCode = new Field<string>
            {
                Title = "Employer Zip Code",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
                                    .Regex(GlobalService.RegExps.ZipCode)
            };

            NumberOfYearsEmployed = new Field<string>
            {
                Title = "Number of years employed",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
            };

            NumberOfMonthsEmployed = new Field<string>
            {
                Title = "Number of months employed",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .MaxCharacters(11)
                                    .Required()
            };

            // Required, and it must also match the phone pattern, which is checked against the
            // text after the formatting below.
            BusinessPhone = new Field<string>
            {
                Title = "Business Phone",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
                                    .Regex(GlobalService.RegExps.Phone)
            };

            // Reformats the number each time its value changes. The handler is attached only to
            // this instance, so a Field later assigned through the BusinessPhone setter loses the
            // formatting.
            BusinessPhone.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatPhoneField(BusinessPhone);
            };

            Occupation = new Field<string>
            {
                Title = "Occupation",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
            };

            // Only presence is required; Save converts the text with ToDecimal, and SalaryPer
            // gives the period it covers.
            Salary = new Field<string>
            {
                Title = "Salary",
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
            };

            // The remaining option fields read their choices from the current application.
            // SalaryPer and BestTimeReached are mapped to ids in Save.
            SalaryPer = new Field<string>
            {
                Title = "Salary per",
                Options = ApplicationService.CurrentApplication.GetSalaryPerList(),
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
            };

            BestTimeReached = new Field<string>
            {
                Title = "Best time to be reached",
                Options = ApplicationService.CurrentApplication.GetContactReachingList(),
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
            };

            // Its choice is stored only as a yes-or-no flag; see the Home comparison in Save.
            BestPlaceReached = new Field<string>
            {
                Title = "Best place to be reached",
                Options = ApplicationService.CurrentApplication.GetContactPlaceList(),
                RequiredMark = true,
                Rules = Rules.Create()
                                    .Required()
            };

            // The list order is the order in which the fields sit in Form. A field missing from
            // this list would still be saved but would not be part of Form.
            Form = new Form
            {
                Fields = new List<Field>
                {
                    LivingStatus,
                    NumberOfYears,
                    NumberOfMonths,
                    DriversLicence,
                    State,
                    EmployerName,
                    EmployerAddress,
                    EmployerCity,
                    EmployerState,
                    EmployerZipCode,
                    NumberOfYearsEmployed,
                    NumberOfMonthsEmployed,
                    BusinessPhone,
                    Occupation,
                    Salary,
                    SalaryPer,
                    BestTimeReached,
                    BestPlaceReached
                }
            };
        }

        /// <summary>
        /// Builds a new CaricoApplication on every call rather than updating the existing one. Any
        /// values that were on the earlier object but are not set here are lost. Callers are
        /// expected to run ValidateAndShowErrors first, so that required fields hold text.
        /// </summary>
        public void Save()
        {
            CaricoApplication ca = new CaricoApplication();

            // The rules check only presence and length, not digits, so whatever ToInt or ToDecimal
            // returns for the entered text becomes the stored number.
            ca.LivingYears = NumberOfYears.Value.ToInt();
            ca.LivingMonths = NumberOfMonths.Value.ToInt();
            // Chosen option texts are turned back into ids through VMUtils lookups, which use the
            // same display texts that filled the option lists.
            ca.LivingStatus = VMUtils.GetLivingStatusId(LivingStatus.Value);
            ca.DriversLicense = DriversLicence.Value;
            ca.StateOfIssue = VMUtils.GetStateId(State.Value);
            ca.EmployerName = EmployerName.Value;
            ca.EmployerAddress = EmployerAddress.Value;
            ca.EmployerCity = EmployerCity.Value;
            ca.EmployerState = VMUtils.GetStateId(EmployerState.Value);
            ca.EmployerZip = EmployerZipCode.Value;
            ca.EmploymentYears = NumberOfYearsEmployed.Value.ToInt();
            ca.EmploymentMonths = NumberOfMonthsEmployed.Value.ToInt();
            ca.EmployerPhone = BusinessPhone.Value;
            ca.Occupation = Occupation.Value;
            ca.Salary = Salary.Value.ToDecimal();
            ca.SalaryPer = VMUtils.GetSalaryPerId(SalaryPer.Value);
            ca.BestTimeReached = VMUtils.GetContactReachingId(BestTimeReached.Value);
            // Only the exact text Home sets the flag. Any other choice, for example Work, and a
            // null value both give false.
            ca.ContactAtHome = BestPlaceReached.Value == "Home";

            // Replaces the application's previous CaricoApplication with the one just built.
            ApplicationService.CurrentApplication.CaricoApplication = ca;
        }

        /// <summary>
        /// Starts each run as valid and flips to invalid only when Form.Validate returns at least
        /// one result. SetValidationResults is called only for a failing run; a passing run does
        /// not call it.
        /// </summary>
        public bool ValidateAndShowErrors()
        {
            IsValidForm = true;
            var validationResults = Form.Validate();
            if (validationResults.Count > 0)
            {
                SetValidationResults(validationResults);
                IsValidForm = false;
            }

            return IsValidForm;
        }

        #endregion "Protected"
    }
}
