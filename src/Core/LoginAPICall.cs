/*
 * Signs a user in by requesting a token from the authorization server with the resource-owner
 * password grant, calling IdentityModel's TokenClient directly instead of the base request
 * helpers. Execute folds the outcome into a LoginResponse: on success the token, its expiry and
 * the username and password; otherwise an error text.
 */
using IdentityModel.Client;
using ZalveTo.Recruitment.Core.Rest;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class LoginAPICall : TNBaseAPICall
    {
        public LoginAPICall()
        {
            MockResponse = false;
        }

        public async Task<LoginResponse> Execute(string username, string password)
        {
            var loginResponse = new LoginResponse();

            var tokenResponse = await GetToken(username, password);
            if(tokenResponse.IsError)
            {
                // Prefers the server's error_description from the JSON body and falls back to a
                // generic connection message when there is no body.
                if (tokenResponse.Json != null)
                {
                    loginResponse.Error = tokenResponse.Json.GetValue("error_description").ToString();
                }
                else
                {
                    loginResponse.Error = "Connection Error. Please try again";
                }
            }
            else
            {
                // ExpiresIn is in seconds, so a value of 3600 sets the expiry one hour after the
                // local clock's current time.
                loginResponse.ExpirationToken = DateTime.Now.AddSeconds(tokenResponse.ExpiresIn);
                loginResponse.Token = tokenResponse.AccessToken;
                loginResponse.User = new Domain.User { Username = username, Password = password };
            }

            return loginResponse;
        }

        private async Task<TokenResponse> GetToken(string username, string password)
        {
            try
            {
                var tokenClient = new TokenClient(Consts.AuthorizationApiBaseAddress, Consts.AuthorizationApiClientId, Consts.AuthorizationApiClientSecret);
                return await tokenClient.
                    RequestResourceOwnerPasswordAsync(username, password, Consts.AuthorizationApiScope);
            }
            catch (Exception ex)
            {
                // Logs the exception and returns a Conflict error response instead of throwing, so
                // Execute always gets a TokenResponse to inspect.
                QUABETO.Recruitment.Core.Helpers.Logger.Error(ex);
                return new IdentityModel.Client.TokenResponse(HttpStatusCode.Conflict, ex.Message, String.Empty);
            }
        }

        protected override string GetMockResponse(string api, object input = null)
        {
            return ReadMockFile("core.login.success.json");
        }

        public class LoginResponse
        {
            public string Token { get; set; }
            public Domain.User User { get; set; }
            public DateTime ExpirationToken { get; set; }
            public string Error { get; set; }
        }
    }
}
