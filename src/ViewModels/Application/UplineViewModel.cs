/*
 * Wizard step for the applicant's host and placement. ConfigureFormFields is called from the
 * constructor; it builds each field with its rules and formatters and gathers all five fields into
 * Form. ValidateAndShowErrors runs that Form and shows any failures. Save then copies the values
 * onto the current application and turns the placement side choice into a boolean.
 */
using System;
using System.Collections.Generic;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;

namespace ZalveTo.Recruitment.ViewModels.Application
{
    public class UplineViewModel : BaseViewModel, IWizardStep
    {
        #region Private members
        private Field<string> _hostName;
        private Field<string> _hostSSN;
        private Field<string> _placementName;
        private Field<string> _placementSSN;
        /// <summary>
        /// Untyped Field holding an int choice; Save treats only 1 as true.
        /// </summary>
        private Field _placementLeft;
        #endregion

        #region Constructor
        public UplineViewModel()
        {
            IsStepVisible = true;
            // Must run before any validation or save, because Form and every field are created
            // there.
            ConfigureFormFields();
        }
        #endregion

        #region Public properties
        public Form Form { get; set; }
        public bool IsValidForm { get; set; }
        public bool IsStepVisible { get; set; }
        public Field<string> HostName
        {
            get { return _hostName; }
            set { SetProperty(ref _hostName, value); }
        }
        public Field<string> HostSSN
        {
            get { return _hostSSN; }
            set { SetProperty(ref _hostSSN, value); }
        }
        public Field<string> PlacementName
        {
            get { return _placementName; }
            set { SetProperty(ref _placementName, value); }
        }
        public Field<string> PlacementSSN
        {
            get { return _placementSSN; }
            set { SetProperty(ref _placementSSN, value); }
        }
        public Field PlacementLeft
        {
            get { return _placementLeft; }
            set { SetProperty(ref _placementLeft, value); }
        }


        #endregion

        #region Public Methods
        /// <summary>
        /// Reset on each call, so earlier failures do not persist after corrections.
        /// </summary>
        public bool ValidateAndShowErrors()
        {
            IsValidForm = true;
            List<ValidationResult> fieldsErrors = Form.Validate();
            if (fieldsErrors.Count > 0)
            {
                SetValidationResults(fieldsErrors);
                IsValidForm = false;
            }

            return IsValidForm;
        }
        public void Save()
        {
            Core.Domain.Application app = ApplicationService.CurrentApplication;
            app.HostName = HostName.Value;
            app.HostSSN = HostSSN.Value;
            app.PlacementName = PlacementName.Value;
            app.PlacementSSN = PlacementSSN.Value;
            // True only when Value is a boxed int equal to 1. Null, another number or another type
            // all give false.
            app.PlacementLeft = (PlacementLeft.Value as int? == 1);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Each call creates new field objects and a new Form, so any previously entered values are
        /// replaced.
        /// </summary>
        protected void ConfigureFormFields()
        {
            // Beyond being required and passing Between(6, 30), the name must contain a space: "Jo
            // Lee" passes, "JoLee" fails.
            HostName = new Field<string>
            {
                Title = "Host Name",              
                Rules = Rules.Create()
                    .Required()
                    .Between(6, 30)
                    .Custom((field) =>
                     {
                         string v = field.Value as string;
                         if (string.IsNullOrEmpty(v))
                             return new FieldErrorResult("Host name", "is required");
                         if (!v.Contains(" "))
                             return new FieldErrorResult("Host name", "must be full name");
                         return null;
                     }),
            };

            // Accepts either the SSN pattern or the IMD number pattern, trying SSN first.
            HostSSN = new Field<string>
            {
                Title = "Host SSN or QUABETO IMD#",              
                Rules = Rules.Create()
                    .Required()
                    .Custom((field) =>
                    {                        
                        RegexRule regexSSN = new RegexRule(GlobalService.RegExps.SSN);
                        // A RegexRule returns null when the value matches, so null here means
                        // valid.
                        if(regexSSN.Validate(field) == null)
                        {
                            return null;//If valid return null                        
                        }
                        RegexRule regexIMDNumber = new RegexRule(GlobalService.RegExps.IMDNumber);
                        if (regexIMDNumber.Validate(field) == null)
                        {
                            return null;//If valid return null                        
                        }
                        return new FieldErrorResult(field.Title, "is invalid");                        
                    }),
            };

            // Reformats with the SSN-or-IMD formatter whenever the value changes.
            HostSSN.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatSSNOrIMDField(HostSSN);
            }; 
            
            // Same rules as the host name: required, Between(6, 30), and must contain a space.
            PlacementName = new Field<string>
            {
                Title = "Placement Name",                
                Rules = Rules.Create()
                     .Required()
                     .Between(6, 30)
                     .Custom((field) =>
                     {
                         string v = field.Value as string;
                         if (string.IsNullOrEmpty(v))
                             return new FieldErrorResult("Placement name", "is required");
                         if (!v.Contains(" "))
                             return new FieldErrorResult("Placement name", "must be full name");
                         return null;
                     }),

            };
            // Like the host field, but also accepts the extended IMD pattern as a third option.
            PlacementSSN = new Field<string>
            {
                Title = "Placement SSN or QUABETO IMD#",                
                Rules = Rules.Create()
                    .Required()
                    .Custom((field) =>
                    {
                        RegexRule regexSSN = new RegexRule(GlobalService.RegExps.SSN);
                        if (regexSSN.Validate(field) == null)
                        {
                            return null;
                        }
                        RegexRule regexIMDNumber = new RegexRule(GlobalService.RegExps.IMDNumber);
                        if (regexIMDNumber.Validate(field) == null)
                        {
                            return null;
                        }
                        RegexRule regexIMDExtended = new RegexRule(GlobalService.RegExps.IMDExtended);
                        if (regexIMDExtended.Validate(field) == null)
                        {
                            return null;
                        }
                        // Reached only when none of the three patterns match.
                        return new FieldErrorResult(field.Title, "is invalid");
                    }),
            };          
            // Uses the formatter that also handles the extended IMD form, matching this field's
            // third pattern.
            PlacementSSN.ValueChanged += (sender, e) =>
            {
                VMUtils.FormatSSNOrIMDOrIMDExtendedField(PlacementSSN);
            };             
            
            // Defaults to 0, so Save records PlacementLeft as false unless 1 is chosen.
            PlacementLeft = new Field
            {
                Title = "Place Placement",
                Value = 0,
            };
            // All five fields are listed here, so ValidateAndShowErrors checks every one of them.
            Form = new Form
            {
                Fields = new List<Field>
                {
                    HostName, HostSSN, PlacementName, PlacementSSN, PlacementLeft
                }
            };
        }
        #endregion
    }
}
