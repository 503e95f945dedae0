/*
 * Backs a payment step with two forms: a credit-card form and an ACH checking-account form.
 * PaymentSelected picks which form is active, and both Form and ValidateAndShowErrors use only the
 * active one. The constructor builds every field with its rule chain and starts loading the ACH
 * terms text in the background. The view model also takes a check photo through the camera plugin
 * into CheckImage. It keeps Total equal to the sum of PaymentItems prices by listening for changes
 * to that collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace ZalveTo.Recruitment.ViewModels
{
    public abstract class PaymentBaseViewModel : BaseViewModel, IWizardStep
    {
        #region Constants
        /// <summary>
        /// Used as the code of the ErrorResult reported by UploadCheckButtonClicked when
        /// CanAccessToCamera returns false.
        /// </summary>
        public const int CameraError = 123123;
        #endregion


        #region Private vars
        private ITermsAndConditionsService _termsService;
        bool _allowACHMode = true;
        private int _paymentSelected;
        private bool _isAchTermsAccepted;
        private string _terms = "";
        #endregion

        #region Public vars
        public Form CCForm { get; set; }
        public Form ACHForm { get; set; }
        /// <summary>
        /// Returns CCForm while UseCreditCard is true and ACHForm otherwise, so callers always get
        /// the form matching PaymentSelected.
        /// </summary>
        public Form Form
        {
            get
            {
                if (UseCreditCard)
                    return CCForm;

                return ACHForm;
            }
        }
        public bool IsValidForm { get; set; }

        public bool IsStepVisible { get; set;}

        public bool AllowACHMode { get { return _allowACHMode;} set { SetProperty(ref _allowACHMode, value); } }

        public int PaymentSelected
        {
            get
            {
                return _paymentSelected;
            }
            set
            {
                SetProperty(ref _paymentSelected, value);
            }
        }

        public bool IsAchTermsAccepted
        {
            get
            {
                return _isAchTermsAccepted;
            }
            set
            {
                SetProperty(ref _isAchTermsAccepted, value);
            }
        }
        public string Terms
        {
            get
            {
                return _terms;
            }
            set
            {
                SetProperty(ref _terms, value);
            }
        }
        /// <summary>
        /// Derived from the backing field: 0 selects the credit-card form, and any other value,
        /// such as 1, selects the ACH form.
        /// </summary>
        public bool UseCreditCard { get { return _paymentSelected == 0; } }

        public Field<string> CCAccountNumber { get { return _ccAccountNumber; } set { SetProperty(ref _ccAccountNumber, value); } }
        public Field<string> CCName { get { return _ccName; } set { SetProperty(ref _ccName, value); } }
        public Field<string> CCExpDateMonth { get { return _ccExpDateMonth; } set { SetProperty(ref _ccExpDateMonth, value); } }
        public Field<string> CCExpDateYear { get { return _ccExpDateYear; } set { SetProperty(ref _ccExpDateYear, value); } }

        public Field<string> ACHAccountNumber { get { return _achAccountNumber; } set { SetProperty(ref _achAccountNumber, value); } }
        public Field<string> ACHName { get { return _achName; } set { SetProperty(ref _achName, value); } }
        public Field<string> ACHRoutingNumber { get { return _achRoutingNumber; } set { SetProperty(ref _achRoutingNumber, value); } }

        /// <summary>
        /// Builds a new list of two-digit months "01" to "12" on every read and also stores it in
        /// the static field.
        /// </summary>
        public static List<string> MonthsList
        {
            get
            {
                _monthsList = new List<string>()
                {
                    "01",
                    "02",
                    "03",
                    "04",
                    "05",
                    "06",
                    "07",
                    "08",
                    "09",
                    "10",
                    "11",
                    "12"
                };

                return _monthsList;
            }
        }
        /// <summary>
        /// Every read clears and refills the single static list with twelve entries, the current
        /// year through eleven years later (year Y gives Y to Y+11). A Field that already holds
        /// this list as Options sees the refreshed contents.
        /// </summary>
        public static List<string> YearList
        {
            get
            {
                _yearList.Clear();
                for (int i = DateTime.Now.Year; i <= DateTime.Now.Year + 11; i++)
                {
                    _yearList.Add(i.ToString());
                }

                return _yearList;
            }
        }
        #endregion

        #region Private vars
        Field<string> _ccAccountNumber;
        Field<string> _ccName;
        Field<string> _ccExpDateMonth;
        Field<string> _ccExpDateYear;

        Field<string> _achAccountNumber;
        Field<string> _achName;
        Field<string> _achRoutingNumber;

        static List<string> _monthsList;
        public static List<string> _yearList = new List<string>();

        #endregion

        #region Constructors
        /// <summary>
        /// Builds all seven fields and the two forms that group them. Fields must exist before the
        /// forms are built, because each form takes the field instances directly.
        /// </summary>
        public PaymentBaseViewModel() : base()
        {
            IsStepVisible = true;

            _termsService = IOC.Get<ITermsAndConditionsService>();
            // Not awaited, so the constructor returns before the terms arrive; Terms is filled in
            // whenever the service call completes.
            GetTermsAndConditionsAsync();
            
            /// Credit Card Form
            CCAccountNumber =
                new Field<string>
                {
                    Title = "Account Number",
                    Rules = Rules.Create()
                            .Custom(CreditCardValidation)
                            .Required()
                };
            CCName =
                new Field<string>
                {
                    Title = "Name as it appears on card",
                    Rules = Rules.Create()
                                 .Regex(GlobalService.RegExps.Name)
                                 .Required(),
                    Value = ""
                };

            // Gets a fresh month list from MonthsList; the year field below shares the static
            // YearList instead.
            CCExpDateMonth =
                new Field<string>
                {
                    Title = "Exp. Month",
                    Options = PaymentBaseViewModel.MonthsList,
                    Placeholder = "Month",
                    RequiredMark = true,
                    Rules = Rules.Create()
                                 .Required(),
                };

            CCExpDateYear =
                new Field<string>
                {
                    Title = "Exp. Year",
                    Options = PaymentBaseViewModel.YearList,
                    Placeholder = "Year",
                    RequiredMark = true,
                    Rules = Rules.Create()
                                 .Required(),
                };

            CCForm =
               new Form
               {
                   Fields = new List<Field>
                    {
                        CCAccountNumber,
                        CCName,
                        CCExpDateMonth,
                        CCExpDateYear
                    }
               };

            /// ACH Form
            ACHName =
                new Field<string>
                {
                    Title = "Checking Account Name",
                    Rules = Rules.Create()
                                 .Regex(GlobalService.RegExps.Name)
                };

            ACHAccountNumber =
                new Field<string>
                {
                    Title = "Checking Account Number",
                    Rules = Rules.Create()
                                 .Regex(GlobalService.RegExps.AccountNumber)
                };

            // Between(9, 9) accepts exactly nine characters, and the custom rule then applies the
            // weighted checksum in IsValidACHRoutingNumber.
            ACHRoutingNumber =
                new Field<string>
                {
                    Title = "Checking Routing Number",
                    Placeholder = "e.g. 4231231234",
                    Rules = Rules.Create()
                                 .Between(9, 9)
                                 .Required()
                                 .Custom(IsValidACHRoutingNumber),
                };

            // Trims anything typed past nine characters, see ACHRoutingNumber_ValueChanged.
            ACHRoutingNumber.ValueChanged += ACHRoutingNumber_ValueChanged;

            ACHForm =
                new Form
                {
                    Fields = new List<Field>
                    {
                        ACHName,
                        ACHRoutingNumber,
                        ACHAccountNumber
                    }
                };

        }
        #endregion

        #region Public methods
        /// <summary>
        /// Sets IsBusy around the service call and clears it on both success and failure;
        /// exceptions go to ExceptionsManager instead of propagating to the caller.
        /// </summary>
        protected async Task GetTermsAndConditionsAsync()
        {
            try
            {
                IsBusy = true;
                var terms = await _termsService.GetAchTermsAndConditionsAsync();
                IsBusy = false;
                Terms = terms.Content;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Weights the nine digits 3, 7, 1, 3, 7, 1, 3, 7, 1 and accepts the number when the sum is
        /// a multiple of ten. For example, "111000025" gives 3+7+1+0+0+0+0+14+5 = 30, which is
        /// valid. A null value returns no error and is left to the Required rule.
        /// </summary>
        private ValidationResult IsValidACHRoutingNumber(Field field)
        {
            int result = -1;

            if (field.Value == null)
                return null;

            string str = field.Value.ToString();

            try
            {
                result = (3 * int.Parse(str.Substring(0, 1))) +
                         (7 * int.Parse(str.Substring(1, 1))) +
                               int.Parse(str.Substring(2, 1)) +
                         (3 * int.Parse(str.Substring(3, 1))) +
                         (7 * int.Parse(str.Substring(4, 1))) +
                               int.Parse(str.Substring(5, 1)) +
                         (3 * int.Parse(str.Substring(6, 1))) +
                         (7 * int.Parse(str.Substring(7, 1))) +
                               int.Parse(str.Substring(8, 1));
            }
            catch (Exception)
            {
                // Reached when the text is shorter than nine characters (Substring throws) or
                // holds a non-digit (int.Parse throws). The rest of the chain still runs, so a
                // short value can get this message as well as Between's.
                return new FieldErrorResult(field.Title, "Unexpected validation error.");
            }

            if (result % 10 == 0)
            {
                return null;
            }

            return new FieldErrorResult(field.Title, "Invalid Routing Number.");
        }

        /// <summary>
        /// Accepts the value only when PaymentMethod recognises its card type; an Unknown type
        /// yields the field error.
        /// </summary>
        private ValidationResult CreditCardValidation(Field field)
        {
            if (PaymentMethod.GetCreditCardType((string)field.Value) == PaymentMethod.CreditCardType.Unknown)
            {
                return new FieldErrorResult(field.Title, "Must be Visa, Master or Discover.");
            }
            return null;
        }
        #endregion

        #region Take Photos
        ICommand _uploadCheckButtonCommand;
        public ICommand UploadCheckButtonCommand
        {
            get
            {
                // Created on first access and reused after that.
                return _uploadCheckButtonCommand ?? (_uploadCheckButtonCommand = new Command(UploadCheckButtonClicked));
            }
        }

        /// <summary>
        /// Runs as an async void command handler. It asks for camera access first, then stores the
        /// captured photo as a byte array in CheckImage. If access is denied, it reports a
        /// validation error coded with CameraError.
        /// </summary>
        private async void UploadCheckButtonClicked()
        {
            if (await CanAccessToCamera())
            {
                try
                {
                    App.Current.IsTakingPhoto = true;

                    // Opens the rear camera and keeps the photo out of the device album; only the
                    // bytes copied below are kept.
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        DefaultCamera = CameraDevice.Rear,
                        SaveToAlbum = false
                    });
                    // The media plugin returns null when the user cancels, and then CheckImage
                    // keeps its previous value.
                    if (file != null)
                    {
                        byte[] data = null;

                        // The using blocks dispose the media file and both streams once the bytes
                        // are copied.
                        using (file)
                        using (var memoryStream = new MemoryStream())
                        using (var stream = file.GetStream())
                        {
                            await stream.CopyToAsync(memoryStream);
                            memoryStream.Position = 0;
                            data = memoryStream.ToArray();
                        }

                        CheckImage = data;
                    }
                }
                catch (Exception ex)
                {
                    App.Current.IsTakingPhoto = false;
                    ExceptionsManager.Manage(this, ex);
                }
            }
            else
            {
                SetValidationResult(new ErrorResult("Can't access to the camera", CameraError));
            }
        }

        byte[] _checkImage;
        public byte[] CheckImage
        {
            get { return _checkImage; }
            set { SetProperty(ref _checkImage, value); }
        }

        byte[] _signatureImage;
        public byte[] SignatureImage
        {
            get { return _signatureImage; }
            set { SetProperty(ref _signatureImage, value); }
        }

        /// <summary>
        /// Checks the camera permission and requests it only if it is not already granted. It
        /// returns false if the permission is still not granted afterwards. Otherwise it returns
        /// whether a camera is available. Any exception from the plugins is treated as no access.
        /// </summary>
        private async Task<bool> CanAccessToCamera()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    status = results[Permission.Camera];
                }

                if (status != PermissionStatus.Granted)
                {
                    return false;
                }

                return CrossMedia.Current.IsCameraAvailable;
            }
            catch
            {
                return false;
            }
        }

        #endregion
        #region Public functions
        public abstract void Save();

        /// <summary>
        /// Validates only the form chosen by UseCreditCard. It sets IsValidForm and pushes any
        /// errors to the view through SetValidationResults. An empty result list leaves IsValidForm
        /// true.
        /// </summary>
        public virtual bool ValidateAndShowErrors()
        {
            IsValidForm = true;

            List<ValidationResult> results;

            if (UseCreditCard)
            {
                results = CCForm.Validate();
            }
            else
            {
                results = ACHForm.Validate();
            }

            if (results.Count > 0)
            {
                SetValidationResults(results);
                IsValidForm = false;
            }

            return IsValidForm;
        }
        #endregion

        /// <summary>
        /// Cuts the routing number back to its first nine characters. If assigning Value raises
        /// ValueChanged again, the second pass sees nine characters and changes nothing.
        /// </summary>
        void ACHRoutingNumber_ValueChanged(object sender, EventArgs e)
        {
            if (ACHRoutingNumber.Value == null)
                return;

            var value = ACHRoutingNumber.Value;

            if (value.Length > 9)
            {
                ACHRoutingNumber.Value = value.Substring(0, 9);
            }
        }

        /// <summary>
        /// Recomputes the total from scratch on every change and ignores the event details, so
        /// passing null arguments is fine. For example, prices 10.5 and 4.5 give a Total of 15.
        /// </summary>
        void PaymentItems_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            double newTotal = 0;
            foreach (var item in PaymentItems)
                newTotal += item.Price;

            Total = newTotal;
        }

        public class PaymentItem
        {
            public string Item { get; set; }
            public double Price { get; set; }
        }

        ObservableCollection<PaymentItem> _paymentItems;
        public ObservableCollection<PaymentItem> PaymentItems
        {
            get { return _paymentItems; }
            // Moves the change subscription from the old collection to the new one, so only the
            // current collection updates Total.
            set
            {
                if (_paymentItems != null)
                    _paymentItems.CollectionChanged -= PaymentItems_Changed;

                SetProperty(ref _paymentItems, value);

                _paymentItems.CollectionChanged += PaymentItems_Changed;
                // Computes Total right away for the items already in the new collection.
                PaymentItems_Changed(this, null);
            }
        }

        double _total;
        public virtual double Total
        {
            get { return _total; }
            set { SetProperty(ref _total, value); }
        }

        #region OnViewAppearing
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
        }
        #endregion
    }

}
