using System;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public static class AuthenticationService
    {
        // Login Call (throws if it fails)
        public static async Task<User> LoginAsync(string username, string password)
        {
            LoginAPICall call = new LoginAPICall();
            LoginAPICall.LoginResponse response = await call.Execute(username, password);

            if (String.IsNullOrEmpty(response.Error))
            {
                // save User Info to session context
                Session.Instance.LoggedUserToken = response.Token;
                Session.Instance.ExpirationToken = response.ExpirationToken;

                // login call successful, so consume the GetCustomerAPI call to get customer info
                GetCustomerAPICall customerCall = new GetCustomerAPICall();
                User user = await customerCall.ExecuteAsync();

                // save User to session Context
                Session.Instance.User = user;

                // Clear any previously saved alerts if a new user logged in. We don't want one user to see alert that was created from another user. 
                if (Settings.LastUsername != username)
                {
                    Settings.AlertsJson = string.Empty;
                    Settings.LastUsername = username;
                }

                return user;
            }
            else
            {
                throw new Exception(response.Error);
            }
        }

        public static bool TokenIsValid
        {
            get
            {
                return Session.Instance.ExpirationToken > DateTime.Now;
            }
        }

        public static bool IsLoggedIn
        {
            get
            {
                return string.IsNullOrEmpty(Session.Instance.LoggedUserToken) ? false : true;
            }
        }

        public static void Logout()
        {
            Session.Instance.Logout();
        }

        public static User GetLoggedInUser()
        {
            return Session.Instance.User;
        }
    }
}
