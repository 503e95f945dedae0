// Stands in for IdentityModel 3.x's token client (IdentityModel.Client), whose 3.x versions the registry here does not serve.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace IdentityModel.Client
{
    public class TokenClient
    {
        static readonly HttpClient Http = new HttpClient();

        public TokenClient(string address, string clientId, string clientSecret)
        {
            Address = address;
            ClientId = clientId;
            ClientSecret = clientSecret;
        }

        public string Address { get; }
        public string ClientId { get; }
        public string ClientSecret { get; }

        // Posts the form to the token endpoint with the client's credentials in a Basic header.
        public async Task<TokenResponse> RequestAsync(IDictionary<string, string> form)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Address) { Content = new FormUrlEncodedContent(form) };
            var credentials = Uri.EscapeDataString(ClientId) + ":" + Uri.EscapeDataString(ClientSecret);
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // A network failure throws out of this method here, while the library's 3.x client
            // catches it and returns an error response carrying the exception.
            var response = await Http.SendAsync(request);
            return new TokenResponse(response.StatusCode, response.ReasonPhrase, await response.Content.ReadAsStringAsync());
        }
    }

    public static class TokenClientExtensions
    {
        public static Task<TokenResponse> RequestResourceOwnerPasswordAsync(this TokenClient client, string userName, string password, string scope = null)
        {
            var form = new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = userName, ["password"] = password };
            if (scope != null)
                form["scope"] = scope;
            return client.RequestAsync(form);
        }
    }

    public class TokenResponse
    {
        /// <summary>
        /// reason is dropped here; the library's response keeps it as HttpErrorReason and also
        /// exposes the raw body, the error text and other token fields that this stub leaves out.
        /// </summary>
        public TokenResponse(HttpStatusCode statusCode, string reason, string content)
        {
            HttpStatusCode = statusCode;
            try
            {
                Json = string.IsNullOrEmpty(content) ? null : JObject.Parse(content);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                Json = null;
            }
        }

        public HttpStatusCode HttpStatusCode { get; }
        public JObject Json { get; }
        public bool IsError => HttpStatusCode != HttpStatusCode.OK || Json?["error"] != null;
        public string AccessToken => Json?.Value<string>("access_token");
        public int ExpiresIn => Json?.Value<int?>("expires_in") ?? 0;
    }
}
