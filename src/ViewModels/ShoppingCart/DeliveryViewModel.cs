/*
 * Collects the shipping contact and address, plus a separate billing address, as validated Fields,
 * and turns them into two Address objects on CartService.Current when saved. All thirteen fields
 * start in the Form, so Form.Validate checks both groups until ConfigureFormFields removes the
 * five billing fields. In Save, ShippingUseBillAddress decides whether the billing address takes
 * the shipping values or the billing fields' values. Billing name and email always come from the
 * shipping fields. Both phone fields pass through VMUtils.FormatPhoneField on every value change.
 */
using System.Collections.Generic;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;

namespace ZalveTo.Recruitment.ViewModels.ShoppingCart
{
    public class DeliveryViewModel : BaseViewModel, IWizardStep
    {
        #region Fields

        /// <summary>
        /// Read by Save: when true, the billing address copies the shipping street, city, state,
        /// phone and zip.
        /// </summary>
        bool _shippingUseBillAddress;

        /// <summary>
        /// Shipping group: contact and address fields; the first name, last name and email are also
        /// reused for the billing address.
        /// </summary>
        Field _shFirstName;
        Field _shLastName;
        Field _shAddress;
        Field _shCity;
        Field _shState;
        Field _shZip;
        Field _shPhone;
        Field _shEmail;

        /// <summary>
        /// Billing group: address parts only, with no name or email; ConfigureFormFields adds and
        /// removes these five together.
        /// </summary>
        Field _billAddress;
        Field _billCity;
        Field _billState;
        Field _billPhone;
        Field _billZip;

        #endregion

        #region Properties

        public bool ShippingUseBillAddress
        {
            get { return _shippingUseBillAddress; }
            set { SetProperty(ref _shippingUseBillAddress, value); }
        }

        public Form Form { get; set; }
        public bool IsValidForm { get; set; }
        public bool IsStepVisible { get; set; }

        public Field SHFirstName
        {
            get
            {
                return _shFirstName;
            }
            set
            {
                SetProperty(ref _shFirstName, value);
            }
        }
        public Field SHLastName
        {
            get
            {
                return _shLastName;
            }
            set
            {
                SetProperty(ref _shLastName, value);
            }
        }
        public Field SHAddress
        {
            get
            {
                return _shAddress;
            }
            set
            {
                SetProperty(ref _shAddress, value);
            }
        }
        public Field SHCity
        {
            get
            {
                return _shCity;
            }
            set
            {
                SetProperty(ref _shCity, value);
            }
        }
        public Field SHState
        {
            get
            {
                return _shState;
            }
            set
            {
                SetProperty(ref _shState, value);
            }
        }

        public Field SHZip
        {
            get
            {
                return _shZip;
            }
            set
            {
                SetProperty(ref _shZip, value);
            }
        }
        public Field SHPhone
        {
            get
            {
                return _shPhone;
            }
            set
            {
                SetProperty(ref _shPhone, value);
            }
        }
        public Field SHEmail
        {
            get
            {
                return _shEmail;
            }
            set
            {
                SetProperty(ref _shEmail, value);
            }
        }
        public Field BillAddress
        {
            get
            {
                return _billAddress;
            }
            set
            {
                SetProperty(ref _billAddress, value);
            }
        }
        public Field BillCity
        {
            get
            {
                return _billCity;
            }
            set
            {
                SetProperty(ref _billCity, value);
            }
        }
        public Field BillState
        {
            get
            {
                return _billState;
            }
            set
            {
                SetProperty(ref _billState, value);
            }
        }
        public Field BillPhone
        {
            get
            {
                return _billPhone;
            }
            set
            {
                SetProperty(ref _billPhone, value);
            }
        }
        public Field BillZip
        {
            get
            {
                return _billZip;
            }
            set
            {
                SetProperty(ref _billZip, value);
            }
        }
        #endregion

        public DeliveryViewModel() : base()
        {
            IsStepVisible = true;
            // First name is the one field checked with Between(3, 40) instead of a regex; every
            // field built in this constructor is Required.
            SHFirstName = new Field() { Title = "First Name", Rules = Rules.Create().Between(3, 40).Required() };
            SHLastName = new Field() { Title = "Last Name", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.Name) };
            SHAddress = new Field() { Title = "Address", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.StreetAddress) };
            SHCity = new Field() { Title = "City", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.City) };
            // State fields are pick lists over GlobalService.States; Save turns the selected
            // string into an id with VMUtils.GetStateId.
            SHState = new Field() { Title = "State", Options = GlobalService.States, Rules = Rules.Create().Required() };
            SHZip = new Field() { Title = "Zip", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.ZipCode) };
            SHPhone = new Field() { Title = "Phone", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.Phone) };
            // Hooked right after creation, so every later value change on this field is passed to
            // VMUtils.FormatPhoneField.
            SHPhone.ValueChanged += (sender, e) => VMUtils.FormatPhoneField(SHPhone);
            SHEmail = new Field() { Title = "Email", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.Email) };

            BillAddress = new Field() { Title = "Address", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.StreetAddress) };
            BillCity = new Field() { Title = "City", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.City) };
            BillState = new Field() { Title = "State", Options = GlobalService.States, Rules = Rules.Create().Required() };
            BillPhone = new Field() { Title = "Phone", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.Phone) };
            BillPhone.ValueChanged += (sender, e) => VMUtils.FormatPhoneField(BillPhone);
            BillZip = new Field() { Title = "Zip", Rules = Rules.Create().Required().Regex(GlobalService.RegExps.ZipCode) };

            // The Form starts with all thirteen fields, eight shipping and then five billing, so a
            // freshly built view model validates the billing group too.
            Form = new Form()
            {
                Fields = new List<Field>()
                    {
                        SHFirstName,
                        SHLastName,
                        SHAddress,
                        SHCity,
                        SHState,
                        SHZip,
                        SHPhone,
                        SHEmail,

                        BillAddress,
                        BillCity,
                        BillState,
                        BillPhone,
                        BillZip
                    }
            };

            // Starts false, so Save takes billing values from the billing fields unless the flag
            // is switched on.
            ShippingUseBillAddress = false;
        }

        #region IWizardStep
        /// <summary>
        /// Validates only the fields currently in Form; with the billing group removed, only the
        /// eight shipping fields count. Any result marks the step invalid and is pushed to the view
        /// through SetValidationResults.
        /// </summary>
        public bool ValidateAndShowErrors()
        {
            // Reset to true first, so an earlier failure does not stick once the errors are
            // corrected.
            IsValidForm = true;
            List<ValidationResult> results = Form.Validate();
            if (results.Count > 0)
            {
                SetValidationResults(results);
                IsValidForm = false;
            }

            return IsValidForm;
        }

        private ValidationResult ShippingAddress_Validate(Field field)
        {
            if (_shippingUseBillAddress)
            {
                return null;
            }
            if (string.IsNullOrEmpty((string)field.Value))
            {
                return new FieldErrorResult(field.Title, "is required");
            }
            return null;
        }

        /// <summary>
        /// Adds the five billing fields when useBillingFields is true and removes them otherwise.
        /// BillAddress stands for the whole group: if it is present the group is taken as present,
        /// so repeated calls with the same argument neither add duplicates nor remove twice.
        /// </summary>
        public void ConfigureFormFields(bool useBillingFields)
        {
            if (useBillingFields)
            {
                if (!Form.Fields.Contains(BillAddress))
                {
                    // Re-added in the order Address, City, State, Zip, Phone, after whatever
                    // fields are already in the Form.
                    Form.Add(BillAddress);
                    Form.Add(BillCity);
                    Form.Add(BillState);
                    Form.Add(BillZip);
                    Form.Add(BillPhone);

                }
            }
            else
            {
                if (Form.Fields.Contains(BillAddress))
                {
                    Form.Fields.Remove(BillAddress);
                    Form.Fields.Remove(BillCity);
                    Form.Fields.Remove(BillState);
                    Form.Fields.Remove(BillZip);
                    Form.Fields.Remove(BillPhone);
                }
            }


        }

        /// <summary>
        /// Builds both addresses from the raw field values without validating them; the wizard
        /// validates before calling this. Each Value is cast to string, so it must hold a string or
        /// null.
        /// </summary>
        public void Save()
        {
            Address shippingAddress = new Address();
            shippingAddress.FirstName = (string)_shFirstName.Value;
            shippingAddress.LastName = (string)_shLastName.Value;
            shippingAddress.Email = (string)_shEmail.Value;

            shippingAddress.Street = (string)_shAddress.Value;
            shippingAddress.City = (string)_shCity.Value;
            // The picker's display string is converted to the state id that the Address stores.
            shippingAddress.State = VMUtils.GetStateId((string)_shState.Value);
            shippingAddress.HomePhone = (string)_shPhone.Value;
            shippingAddress.ZipCode = (string)_shZip.Value;

            Address billingAddress = new Address();
            // Billing first name, last name and email always come from the shipping fields,
            // because the billing group has no such fields.
            billingAddress.FirstName = (string)_shFirstName.Value;
            billingAddress.LastName = (string)_shLastName.Value;
            billingAddress.Email = (string)_shEmail.Value;

            // Example: with the flag true and shipping city "Springfield", the billing city is
            // "Springfield" whatever BillCity holds.
            if (ShippingUseBillAddress )
            {
                billingAddress.Street = shippingAddress.Street;
                billingAddress.City = shippingAddress.City;
                billingAddress.State = shippingAddress.State;
                billingAddress.HomePhone = shippingAddress.HomePhone;
                billingAddress.ZipCode = shippingAddress.ZipCode;
            }
            else
            {
                // Flag false: the billing fields' own values are used, with the state mapped the
                // same way as for shipping.
                billingAddress.Street = (string)_billAddress.Value;
                billingAddress.City = (string)_billCity.Value;
                billingAddress.State = VMUtils.GetStateId((string)_billState.Value);
                billingAddress.HomePhone = (string)_billPhone.Value;
                billingAddress.ZipCode = (string)_billZip.Value;
            }


            // Both addresses replace any earlier ones on the current cart, so saving again
            // overwrites them instead of merging.
            CartService.Current.ShippingAddress = shippingAddress;
            CartService.Current.BillingAddress = billingAddress;

        }

        public void ClearBillValues()
        {
        }

        #endregion
    }
}
