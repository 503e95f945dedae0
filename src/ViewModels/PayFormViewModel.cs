/*
 * View model for a payment screen with two modes: credit card and ACH checking account.
 * PaymentSelected picks the mode, and both Form and ValidateAndShowErrors act on the matching
 * form. The constructor builds every field with its rules, wires routing-number truncation and
 * assembles the ACH form. ACH mode also requires a check photo, taken with the camera through
 * UploadCheckButtonCommand, and a signature image before validation passes. Failures are reported
 * through SetValidationResult or SetValidationResults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Wapps.Core;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class PayFormViewModel : BaseViewModel
    {
        public Form CCForm { get; set; }

        public Form ACHForm { get; set; }

        /// <summary>
        /// Re-evaluated on every read from the current payment mode.
        /// </summary>
        public Form Form => UseCreditCard ? CCForm : ACHForm;

        bool _allowACHMode = true;
        /// <summary>
        /// Indicates if there can be shown 2 tabs: one for CC payments and another for ACH.
        /// If False then ACH Mode is explicitly disabled
        /// </summary>
        public bool AllowACHMode
        {
            get => _allowACHMode;
            set => SetProperty(ref _allowACHMode, value);
        }

        int _paymentSelected;
        public int PaymentSelected
        {
            get { return _paymentSelected; }
            set => SetProperty(ref _paymentSelected, value);
        }

        /// <summary>
        /// Index 0 means credit card; any other value, such as 1, means ACH.
        /// </summary>
        public bool UseCreditCard => _paymentSelected == 0;

        /// <summary>
        /// Passed as the code of the error result set when the camera can't be used.
        /// </summary>
        public const int CameraError = 123123;

        Field<string> _ccAccountNumber;
        Field<string> _ccName;
        Field<string> _ccExpDateMonth;
        Field<string> _ccExpDateYear;
        Field<string> _achAccountNumber;
        Field<string> _achName;
        Field<string> _achRoutingNumber;


        public Field<string> CCAccountNumber
        {
            get { return _ccAccountNumber; }
            set => SetProperty(ref _ccAccountNumber, value);
        }
        public Field<string> CCName
        {
            get { return _ccName; }
            set => SetProperty(ref _ccName, value);
        }
        public Field<string> CCExpDateMonth
        {
            get { return _ccExpDateMonth; }
            set => SetProperty(ref _ccExpDateMonth, value);
        }
        public Field<string> CCExpDateYear
        {
            get { return _ccExpDateYear; }
            set => SetProperty(ref _ccExpDateYear, value);
        }

        public Field<string> ACHAccountNumber
        {
            get { return _achAccountNumber; }
            set => SetProperty(ref _achAccountNumber, value);
        }
        public Field<string> ACHName
        {
            get { return _achName; }
            set => SetProperty(ref _achName, value);
        }
        public Field<string> ACHRoutingNumber
        {
            get { return _achRoutingNumber; }
            set => SetProperty(ref _achRoutingNumber, value);
        }

        List<string> _monthsList;
        public List<string> MonthsList
        {
            get
            {
                // A fresh list of zero-padded month strings is built on every read.
                _monthsList = new List<string>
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

        public List<string> YearList
        {
            get
            {
                var years = new List<string>();
                var year = DateTime.Now.Year;
                // Twelve entries: the current year and the next eleven, as strings. The list is
                // rebuilt on every read.
                while (year <= DateTime.Now.Year + 11)
                {
                    years.Add(year.ToString());
                    year++;
                }
                return years;
            }
        }


        ICommand _uploadCheckButtonCommand;
        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public ICommand UploadCheckButtonCommand => _uploadCheckButtonCommand ?? (_uploadCheckButtonCommand = new Command(UploadCheckButtonClicked));

        byte[] _checkImage = null;

        public byte[] CheckImage
        {
            get => _checkImage;
            set
            {
                SetProperty(ref _checkImage, value);
            }
        }


        byte[] _signatureImage = null;

        public byte[] SignatureImage
        {
            get => _signatureImage;
            set
            {
                SetProperty(ref _signatureImage, value);
            }
        }



        public PayFormViewModel()
        {
            // CreditCardValidation casts Value to string, and Required also applies.
            CCAccountNumber = new Field<string>
            {
                Title = "Account Number",
                Rules = Rules.Create().Custom(CreditCardValidation).Required()
            };
            // Starts as an empty string rather than null.
            CCName = new Field<string>
            {
                Title = "Name as it appears on card",
                Rules = Rules.Create().Regex(GlobalService.RegExps.Name).Required(),
                Value = ""
            };
            // The month and year pickers offer the string lists, so their selected Value is one of
            // those strings.
            CCExpDateMonth = new Field<string>
            {
                Title = "Exp. Month",
                Options = MonthsList,
                Placeholder = "Month",
                Rules = Rules.Create().Required()
            };
            CCExpDateYear = new Field<string>
            {
                Title = "Exp. Year",
                Options = YearList,
                Placeholder = "Year",
                Rules = Rules.Create().Required()
            };

            // The ACH name and account number have only regex rules; neither is marked Required.
            ACHName = new Field<string>
            {
                Title = "Checking Account Name",
                Rules = Rules.Create().Regex(GlobalService.RegExps.Name)
            };

            ACHAccountNumber = new Field<string>
            {
                Title = "Checking Account Number",
                Rules = Rules.Create().Regex(GlobalService.RegExps.AccountNumber)
            };

            // Needs exactly 9 characters, a value, and a passing routing checksum.
            ACHRoutingNumber = new Field<string>
            {
                Title = "Checking Routing Number",
                Placeholder = "e.g. 4231231234",
                Rules = Rules.Create().Between(9, 9).Required().Custom(IsValidACHRoutingNumber)
            };

            // Keeps the entered routing number at most 9 characters long.
            ACHRoutingNumber.ValueChanged += ACHRoutingNumber_ValueChanged;


            // The Fields setter gives each ACH field this form as its Parent.
            ACHForm = new Form
            {
                Fields = new List<Field>
                {
                    ACHName,
                    ACHRoutingNumber,
                    ACHAccountNumber
                }
            };

        }

        /// <summary>
        /// Checks a routing number by weighting its first nine digits 3, 7, 1, 3, 7, 1, 3, 7, 1 and
        /// requiring the sum to be a multiple of 10. Returns null when it passes or when there is
        /// no value.
        /// </summary>
        ValidationResult IsValidACHRoutingNumber(Field field)
        {
            //https://www.chargebacks911.com/bank-account-abacheck-routing-numbers/
            int n = -1;
            // No value produces no result here.
            if (field.Value == null)
            {
                return null;
            }
            string routingNumber = field.Value.ToString();
            try
            {
                // Only the first nine characters are read. Fewer than nine throws
                // ArgumentOutOfRangeException from Substring, and a non-digit throws
                // FormatException. Both are caught below.
                n = 3 * int.Parse(routingNumber.Substring(0, 1))
                + 7 * int.Parse(routingNumber.Substring(1, 1))
                + 1 * int.Parse(routingNumber.Substring(2, 1))
                + 3 * int.Parse(routingNumber.Substring(3, 1))
                + 7 * int.Parse(routingNumber.Substring(4, 1))
                + 1 * int.Parse(routingNumber.Substring(5, 1))
                + 3 * int.Parse(routingNumber.Substring(6, 1))
                + 7 * int.Parse(routingNumber.Substring(7, 1))
                + 1 * int.Parse(routingNumber.Substring(8, 1));
            }
            catch (Exception)
            {
                return new FieldErrorResult(field.Title, "Unexpected validation error.");
            }

            // Example: 123456780 gives 3+14+3+12+35+6+21+56+0 = 150, which passes. Changing the
            // last digit to 1 gives 151, which fails.
            if (n % 10 == 0)
            {
                return null;
            }
            return new FieldErrorResult(field.Title, "Invalid Routing Number.");
        }


        ValidationResult CreditCardValidation(Field field)
        {
            // Any number whose card type comes back Unknown is rejected with the accepted-brands
            // message.
            if (PaymentMethod.GetCreditCardType((string)field.Value) == PaymentMethod.CreditCardType.Unknown)
            {
                return new FieldErrorResult(field.Title, "Must be Visa, Master or Discover.");
            }
            return null;
        }

        /// <summary>
        /// Checks camera access, takes a rear-camera photo without saving it to the album, copies
        /// it into a byte array and stores it in CheckImage. As an async void command handler, it
        /// reports failures itself instead of throwing to the caller.
        /// </summary>
        async void UploadCheckButtonClicked()
        {
            if (await CanAccessToCamera())
            {
                try
                {
                    App.Current.IsTakingPhoto = true;
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                    {
                        DefaultCamera = CameraDevice.Rear,
                        SaveToAlbum = false
                    });
                    // A null file (no photo returned) leaves CheckImage as it was.
                    if (file != null)
                    {
                        byte[] fileBytes = null;
                        // The media file, the source stream and the memory stream are all disposed
                        // once the bytes are copied.
                        using (file)
                        using (var memoryStream = new MemoryStream())
                        using (var stream = file.GetStream())
                        {
                            await stream.CopyToAsync(memoryStream);
                            memoryStream.Position = 0;
                            fileBytes = memoryStream.ToArray();
                        }
                        CheckImage = fileBytes;
                    }
                }
                catch (Exception ex)
                {
                    App.Current.IsTakingPhoto = false;
                    // Exceptions from the camera or the copy are turned into an error result on
                    // this view model.
                    ExceptionsManager.Manage(this, ex);
                }

            }
            else
            {
                // Missing permission or an unusable camera is reported with the CameraError code.
                SetValidationResult(new ErrorResult("Can't access to the camera", CameraError));
            }
        }


        async Task<bool> CanAccessToCamera()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                if (status != PermissionStatus.Granted)
                {
                    // The permission is requested only when the current status isn't Granted. The
                    // request returns a dictionary, read here by the Camera key.
                    status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera))[Permission.Camera];
                }

                if (status != PermissionStatus.Granted)
                {
                    return false;
                }


                // Even with permission granted, the result is false when the device reports no
                // camera. Any exception in this method also gives false.
                return CrossMedia.Current.IsCameraAvailable;
            }
            catch
            {
                return false;
            }
        }

        public virtual bool ValidateAndShowErrors()
        {

            // Validates only the form for the active payment mode.
            var errors = UseCreditCard ? CCForm.Validate() : ACHForm.Validate();
            if (!UseCreditCard)
            {
                // ACH payments also need a check photo and a signature. Each missing one adds its
                // own error.
                if (CheckImage == null)
                {
                    errors.Add(new ErrorResult("You must upload a photo of the check"));
                }

                if (SignatureImage == null)
                {
                    errors.Add(new ErrorResult("You must sign to agree to pay by ACH"));
                }
            }


            if (errors.Count > 0)
            {
                // The collected results are shown together, and the method returns false whenever
                // the list is non-empty.
                SetValidationResults(errors);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Trims the routing number to its first 9 characters. Setting Value here raises
        /// ValueChanged again, but the second pass finds 9 or fewer characters and stops. Example:
        /// "1234567890" becomes "123456789".
        /// </summary>
        void ACHRoutingNumber_ValueChanged(object sender, EventArgs e)
        {
            if (ACHRoutingNumber.Value == null)
            {
                return;
            }
            var s = ACHRoutingNumber.Value;
            if (s.Length > 9)
            {
                ACHRoutingNumber.Value = s.Substring(0, 9);
            }
        }


    }
}
