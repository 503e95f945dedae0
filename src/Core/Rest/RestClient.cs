/*
 * Sends a RestRequest with HttpClient to a base address joined with the request's relative path,
 * and fills a RestResponse: the raw text always, the typed content when the body has its shape,
 * and the exception when the call failed (a WebException when the server could not be reached) or
 * a success body could not be read.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest.Deserialization;
using ZalveTo.Recruitment.Core.Rest.Extensions;
using ZalveTo.Recruitment.Core.Rest.Serialization;

namespace ZalveTo.Recruitment.Core.Rest
{
    public class RestClient
    {
        static readonly HttpClient _httpClient = new HttpClient();

        string _baseAddress;
        string _token;

        public RestClient SetBaseAddress(string baseAddress)
        {
            _baseAddress = baseAddress;
            return this;
        }

        public RestClient SetAuthorizationHeader(string token)
        {
            _token = token;
            return this;
        }

        public async Task<IRestResponse<T>> ExecuteRequestAsync<T>(RestRequest request) where T : class
        {
            var response = new RestResponse<T>();
            await ExecuteAsync(request, response);
            if (response.Exception == null)
            {
                try
                {
                    response.Content = await new JsonNetDeserializer().DeserializeAsync<T>(response.RawContent);
                }
                catch (Exception ex)
                {
                    // An error body need not have the shape of the expected content.
                    if (response.HttpResponseMessage.IsSuccessStatusCode)
                        response.Exception = ex;
                }
            }
            return response;
        }

        public async Task<IRestResponse> ExecuteRequestAsync(RestRequest request)
        {
            var response = new RestResponse();
            await ExecuteAsync(request, response);
            return response;
        }

        async Task ExecuteAsync(RestRequest request, RestResponse response)
        {
            try
            {
                var url = _baseAddress.TrimEnd('/') + "/" + request.RelativePath.TrimStart('/');
                if (request.Parameters.Count > 0)
                    url += request.Parameters.ToQueryString();

                var message = new HttpRequestMessage(request.Method, url);
                if (!string.IsNullOrEmpty(_token))
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                if (request.Content != null)
                {
                    message.Content = new StringContent(await new JsonNetSerializer().SerializeAsync(request.Content), request.ContentEncoding, request.ContentMediaType);
                }

                response.HttpResponseMessage = await _httpClient.SendAsync(message);
                response.RawContent = await response.HttpResponseMessage.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException ex)
            {
                response.Exception = new WebException(ex.Message, ex, WebExceptionStatus.ConnectFailure, null);
            }
            catch (Exception ex)
            {
                response.Exception = ex;
            }
        }
    }
}
