/*
 * Base class for the API calls: each protected helper either fabricates a response or sends a real
 * request. When MockResponse is set, the GET and POST helpers wait one second on a worker task and
 * wrap the string from the overridable GetMockResponse, which the shown overrides fill with
 * ReadMockFile. Otherwise they create a new RestClient on ApiBaseAddress with the session's
 * LoggedUserToken as the authorization header. Every real request turns a 401 into
 * UnauthorizedAccessException and returns all other statuses, along with any exception stored on
 * the response, for the subclass to check.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;

namespace ZalveTo.Recruitment.Core
{
    public class TNBaseAPICall
    {
        /// <summary>
        /// Subclasses set this in their constructor; it decides whether each helper below fakes the
        /// reply or calls the server.
        /// </summary>
        public bool MockResponse { get; set; }


        public bool SendAuthenticationHeaders { get; set; }

        /// <summary>
        /// Used whenever SetBaseApiAddress gets no address.
        /// </summary>
        private string DefaultApiBaseAddress
        {
            get
            {
                return Consts.RestApiBaseAddress;
            }
        }
        private string _apiBaseAddress;

        /// <summary>
        /// The address every real request is built on; SetBaseApiAddress sets it, and the
        /// constructor calls that with no argument.
        /// </summary>
        private string ApiBaseAddress { get; set; }

        /// <summary>
        /// MockResponse starts false and the default base address is set here, so a subclass only
        /// needs to opt into mocking or call SetBaseApiAddress again.
        /// </summary>
        public TNBaseAPICall()
        {
            MockResponse = false;
            SendAuthenticationHeaders = true;
            SetBaseApiAddress();
        }

        /// <summary>
        /// Null or empty falls back to the default address; any other value is used as given,
        /// without validation.
        /// </summary>
        protected void SetBaseApiAddress(string apiAddress = null)
        {
            if (string.IsNullOrEmpty(apiAddress))
            {
                ApiBaseAddress = DefaultApiBaseAddress;
            }
            else
            {
                ApiBaseAddress = apiAddress;
            }
        }

        /// <summary>
        /// Typed GET. The mock branch deserializes the fake JSON with Json.NET and fills only
        /// Content and RawContent, leaving the status unset.
        /// </summary>
        protected async Task<IRestResponse<TResponseContent>> GetAsync<TResponseContent>(string relativePath)
            where TResponseContent : class
        {
            if (MockResponse)
            {
                return await Task.Run<IRestResponse<TResponseContent>>(async () =>
                {
                    // Every mocked reply waits a fixed second.
                    await Task.Delay(1000);

                    var jsonResponse = GetMockResponse(relativePath);
                    var content = JsonConvert.DeserializeObject<TResponseContent>(jsonResponse);

                    return new RestResponse<TResponseContent>
                    {
                        Content = content,
                        RawContent = jsonResponse
                    };
                });
            }

            // A fresh client is made per call, and the token is read from Session.Instance when
            // the request is made, so the latest value is used.
            var client = new RestClient().SetBaseAddress(ApiBaseAddress);
            client.SetAuthorizationHeader(Session.Instance.LoggedUserToken);

            var request = new RestRequest(relativePath);

            var response = await client.ExecuteRequestAsync<TResponseContent>(request);
            // Only 401 throws, with the response message text as the exception message; every
            // other status, including 403 and 500, goes back to the caller.
            if (response.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(response.HttpResponseMessage.ToString());
            }

            return response;
        }

        /// <summary>
        /// GET that adds each dictionary entry through AddParameter; in real mode parameters must
        /// not be null, since it is enumerated directly.
        /// </summary>
        protected async Task<IRestResponse<TResponseContent>> GetAsync<TResponseContent>(string relativePath, System.Collections.Generic.IDictionary<string, string> parameters)
            where TResponseContent : class
        {
            if (MockResponse)
            {
                // The mock ignores parameters and reuses the parameterless typed GET, so every
                // parameter combination gets the same fake reply.
                return await GetAsync<TResponseContent>(relativePath);
            }

            var client = new RestClient().SetBaseAddress(ApiBaseAddress);
            client.SetAuthorizationHeader(Session.Instance.LoggedUserToken);

            var request = new RestRequest(relativePath);
            foreach(var item in parameters)
            {
                request.AddParameter(item.Key, item.Value);
            }

            var response = await client.ExecuteRequestAsync<TResponseContent>(request);
            if (response.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(response.HttpResponseMessage.ToString());
            }

            return response;
        }


        /// <summary>
        /// Untyped GET: callers such as IMDLookupsAPICall parse RawContent themselves and pick the
        /// target type by status code.
        /// </summary>
        protected async Task<IRestResponse> GetAsync(string relativePath)
        {
            if (MockResponse)
            {
                return await Task.Run<IRestResponse>(async () =>
                {
                    await Task.Delay(1000);

                    var jsonResponse = GetMockResponse(relativePath);

                    return new RestResponse
                    {
                        RawContent = jsonResponse
                    };
                });
            }

            var client = new RestClient().SetBaseAddress(ApiBaseAddress);
            client.SetAuthorizationHeader(Session.Instance.LoggedUserToken);

            var request = new RestRequest(relativePath);

            var response = await client.ExecuteRequestAsync(request);
            if (response.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(response.HttpResponseMessage.ToString());
            }

            return response;
        }



        /// <summary>
        /// Typed POST: always sends HttpMethod.Post with media type application/json and UTF-8
        /// encoding.
        /// </summary>
        protected async Task<IRestResponse<TResponseContent>> PostAsync<TResponseContent>(string relativePath, object content)
            where TResponseContent : class
        {
            if (MockResponse)
            {
                return await Task.Run<IRestResponse<TResponseContent>>(async () =>
                {
                    await Task.Delay(1000);

                    var jsonResponse = GetMockResponse(relativePath, content);
                    TResponseContent deserializedContent = null;
                    // Mock JSON that does not fit TResponseContent is logged with the path and
                    // rethrown wrapped, with the path named in the message.
                    try
                    {
                        deserializedContent = JsonConvert.DeserializeObject<TResponseContent>(jsonResponse);
                    }
                    catch (System.Exception ex)
                    {
                        QUABETO.Recruitment.Core.Helpers.Logger.Error(ex, additionalTelemetryData: new Dictionary<string, string>() { { "Deserialization exception on TNBaseAPICall", relativePath } });
                        throw new Exception("Deserialization exception on TNBaseAPICall - " + relativePath, ex);
                    }

                    return new RestResponse<TResponseContent>
                    {
                        Content = deserializedContent,
                        RawContent = jsonResponse
                    };
                });
            }

            var client = new RestClient().SetBaseAddress(ApiBaseAddress);
            client.SetAuthorizationHeader(Session.Instance.LoggedUserToken);

            // Prints the base address and path to the console on every real typed POST.
            Console.WriteLine("**** API Address: " + ApiBaseAddress + "/" + relativePath);

            var request = new RestRequest(relativePath)
                .WithHttpMethod(HttpMethod.Post)
                .WithContent(content)
                .WithContentMediaType("application/json")
                .WithContentEnconding(Encoding.UTF8);

            var response = await client.ExecuteRequestAsync<TResponseContent>(request);
            if (response.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(response.HttpResponseMessage.ToString());
            }

            return response;
        }

        /// <summary>
        /// Untyped POST that just selects HttpMethod.Post.
        /// </summary>
        protected async Task<IRestResponse> PostAsync(string relativePath, object content)
        {
            return await PostAsync(relativePath, content, HttpMethod.Post);
        }

        /// <summary>
        /// Untyped request with a body and a caller-chosen method; the save calls use it for PUT as
        /// well as POST. The mock fills only RawContent.
        /// </summary>
        protected async Task<IRestResponse> PostAsync(string relativePath, object content, HttpMethod method)
        {
            if (MockResponse)
            {
                return await Task.Run<IRestResponse>(async () =>
                {
                    await Task.Delay(1000);

                    var jsonResponse = GetMockResponse(relativePath, content);

                    return new RestResponse
                    {
                        RawContent = jsonResponse
                    };
                });
            }

            var client = new RestClient().SetBaseAddress(ApiBaseAddress);
            client.SetAuthorizationHeader(Session.Instance.LoggedUserToken);

            var request = new RestRequest(relativePath)
                .WithHttpMethod(method)
                .WithContent(content)
                .WithContentMediaType("application/json")
                .WithContentEnconding(Encoding.UTF8);

            var response = await client.ExecuteRequestAsync(request);
            if (response.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(response.HttpResponseMessage.ToString());
            }

            return response;
        }

        /// <summary>
        /// Typed DELETE without a body.
        /// </summary>
        protected async Task<IRestResponse<TResponseContent>> DeleteAsync<TResponseContent>(string relativePath)
            where TResponseContent : class
        {
            if (MockResponse)
            {
                // Mock mode cannot serve deletes, so a subclass with MockResponse on must not call
                // this.
                throw new NotSupportedException("Mock responses are not supported for delete requests");
            }

            var client = new RestClient().SetBaseAddress(ApiBaseAddress);
            client.SetAuthorizationHeader(Session.Instance.LoggedUserToken);

            var request = new RestRequest(relativePath)
                .WithHttpMethod(HttpMethod.Delete);

            var response = await client.ExecuteRequestAsync<TResponseContent>(request);
            if (response.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(response.HttpResponseMessage.ToString());
            }

            return response;
        }

        /// <summary>
        /// Reads an embedded resource from the assembly of the runtime subclass, so resourceId must
        /// be the full manifest name; an unknown name gives a null stream, which the StreamReader
        /// constructor rejects with ArgumentNullException.
        /// </summary>
        protected string ReadMockFile(string resourceId)
        {
            var assembly = GetType().GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream(resourceId);
            var text = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            return text;
        }

        /// <summary>
        /// The default mock reply is an empty string; subclasses that enable MockResponse override
        /// this to return their JSON and may use api and input to choose it.
        /// </summary>
        protected virtual string GetMockResponse(string api, object input = null)
        {
            return "";
        }

    }
}
