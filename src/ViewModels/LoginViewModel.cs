/*
 * Drives the sign-in screen. When the view appears it checks whether a stored session is still
 * usable. If it is, it loads shared app data and raises DidLoggedIn without asking for
 * credentials; if not, it sets NeedLogin so the view shows the form. Login validates the two
 * fields, authenticates, loads the same data, registers for push notifications and runs a version
 * check before raising DidLoggedIn. IsBusy is shared by these steps and is what makes a second
 * login tap return early. Every assignment to IMDNumber is reformatted into dash-separated groups.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region Fields

        ICommand _loginComand;
        ICommand _retryCommand;
        ICommand _viewAsGuestButtonCommand;
        bool _needLogin = false;
        bool _canRetry = false;

        /// <summary>
        /// Each command is created on first read and then cached, so bindings always receive the
        /// same instance.
        /// </summary>
        public ICommand LoginCommand => _loginComand ?? (_loginComand = new Command(async () => await Login()));
        /// <summary>
        /// Retry reruns only the data load, not authentication. It is meant for the case where
        /// LoadEssentials failed and set CanRetry.
        /// </summary>
        public ICommand RetryCommand => _retryCommand ?? (_retryCommand = new Command(async () => await LoadEssentials()));
        public ICommand ViewAsGuestButtonCommand => _viewAsGuestButtonCommand ?? (_viewAsGuestButtonCommand = new Command(ViewAsGuestButtonClicked));
        IOrientationHandler _orientationHandler;
        public event Action DidLoggedIn;


		#endregion

        #region Properties

		/// <summary>
		/// With AutoFill on, the fields start prefilled, and the constructor then replaces both
		/// values depending on IsDev.
		/// </summary>
		string _IMDNumber = Consts.AutoFill ? "11111111a" : "";
		public string IMDNumber
        {
            get 
            { 
                return _IMDNumber; 
            }
            set
            {
                SetProperty(ref _IMDNumber, value);
                // Formatting may assign IMDNumber again from inside this setter. The recursion
                // ends because the second pass produces the same string and skips the
                // reassignment.
                FormatIMDNumber();
            }
        }

        string _password = Consts.AutoFill ? "<DEV_PASSWORD>" : "";
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

		public bool NeedLogin
        {
            get { return _needLogin; }
            set { SetProperty(ref _needLogin, value); }
        }

        public bool CanRetry
        {
            get { return _canRetry; }
            set { SetProperty(ref _canRetry, value); }
        }

		#endregion

        #region Ctor

        public LoginViewModel() : base()
        {
            _orientationHandler = IOC.Get<IOrientationHandler>();
            if (Consts.AutoFill)
            {
                if (Consts.IsDev)
                {
                    _IMDNumber = "11111111a";
                    _password = "<DEV_PASSWORD>";
                }
                else
                {
                    _IMDNumber = "22222222b";
                    _password = "<PASSWORD>";
                }
            }
        }

        #endregion

        #region Methods

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            // A session counts only if the user is logged in, the token is valid and Session holds
            // a user. User is read below for the username, so a missing user also forces the login
            // form.
            var authenticated = AuthenticationService.IsLoggedIn && AuthenticationService.TokenIsValid;
            if(Session.Instance.User == null)
                authenticated = false;

            NeedLogin = !authenticated;
            if (authenticated)
            {
                // On success LoadEssentials raises DidLoggedIn itself, before IMDNumber is
                // refreshed and notifications are registered. On failure it only sets CanRetry,
                // and the steps below still run.
                await LoadEssentials();
                IMDNumber = Session.Instance.User.Username;
                await RegisterNotificationsIfNeeded();
            }
            // Orientation is restored whether or not the user was already authenticated.
            _orientationHandler.RestoreOrientation();
        }

        private async Task LoadEssentials()
        {
            try
            {
                IsBusy = true;
                await GlobalService.LoadEssentials();
                // IsBusy is cleared before DidLoggedIn is raised, so handlers see the view model
                // idle.
                IsBusy = false;
                DidLoggedIn?.Invoke();
            }
            catch(Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
                // Nothing in this class sets CanRetry back to false.
                CanRetry = true;
            }
        }

        async Task Login()
        {
            // Returning while busy stops repeated taps from starting parallel logins.
            if (IsBusy)
                return;

            try
            {
                var errors = Validate();
                if (errors.Count > 0)
                {
                    // When validation fails the errors are shown and nothing is sent to the
                    // server.
                    SetValidationResults(errors);
                }
                else
                {
                    IsBusy = true;
                    // The four steps run in sequence. If any of them throws, the later ones are
                    // skipped, IsBusy is cleared and the exception goes to ExceptionsManager, so
                    // DidLoggedIn fires only after all four succeed.
                    await AuthenticationService.LoginAsync(IMDNumber, Password);
                    await GlobalService.LoadEssentials();
                    await RegisterNotificationsIfNeeded();
                    await QUABETO.Recruitment.Core.Services.VersionControlService.Validate();
                    IsBusy = false;
                    DidLoggedIn?.Invoke();
                }
            }
            catch(Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
            }
        }

        void ViewAsGuestButtonClicked()
        {
            if (IsBusy)
                return;

            NavigateTo<VisitAsGuestViewModel>();
        }

        List<ValidationResult> Validate()
        {
            var errors = new List<ValidationResult>();

            // The required check comes first and the format check runs only on non-empty input, so
            // each field yields at most one message. Password has only a required check.
            if (string.IsNullOrEmpty(IMDNumber))
                errors.Add(new FieldErrorResult(Localize("IMD Number"), Localize("is required")));
            else if (!User.IMDIsValid(IMDNumber))
                errors.Add(new FieldErrorResult(Localize("IMD Number"), Localize("is invalid")));
            if (string.IsNullOrEmpty(Password))
                errors.Add(new FieldErrorResult(Localize("Password"), Localize("is required")));

            return errors;
        }

        void FormatIMDNumber()
        {
            // The value is uppercased and its dashes removed, then a dash is inserted at index 3
            // and another at index 6, and the result is cut to 11 characters. For example,
            // "abc1234567" becomes "ABC-1234567", then "ABC-12-34567" (12 characters), then
            // "ABC-12-3456".
            var val = IMDNumber.ToUpper();
            val = val.Replace("-", "");
            if (val.Length >= 4)
                val = val.Insert(3, "-");
            if (val.Length >= 7)
                val = val.Insert(6, "-");
            if (val.Length >= 12)
                val = val.Substring(0, 11);
            // Reassigning only when the text changed is what stops the setter from calling this
            // method endlessly.
            if (val != IMDNumber)
                IMDNumber = val;
        }

        /// <summary>
        /// Any failure yields an empty list instead of an exception, so callers treat it as "no
        /// settings". IsBusy is set to false on both paths.
        /// </summary>
        async Task<List<AppSetting>> GetSettings()
        {
            try
            {
                IsBusy = true;
                var resultSettings = await SettingsService.GetSettings();
                IsBusy = false;
                return resultSettings;
            }
            catch
            {
                IsBusy = false;
                return new List<AppSetting>();
            }
        }

        async Task RegisterNotificationsIfNeeded()
        {
            // Registration defaults to on. Only a PUSHNOTIFICATIONS setting whose value equals
            // false.ToString(), which is "False", turns it off, and the comparison is
            // case-sensitive.
            bool allowPushNotifications = true;
            var settings = await GetSettings();
            if (settings != null)
            {
                var pushSetting = settings.Find(p => p.Key == "PUSHNOTIFICATIONS");
                if (pushSetting != null)
                {
                    if (pushSetting.Value == false.ToString())
                        allowPushNotifications = false;
                }
            }

            if (allowPushNotifications)
            {
                // The tag is the formatted IMDNumber, not the raw input.
                PushNotificationsManager.Shared.RegisterTag(IMDNumber);
            }
        }

        #endregion
    }
}
