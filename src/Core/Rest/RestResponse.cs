/*
 * Holds the outcome of one REST call, and reads the status code from the stored response message.
 */
using System;
using System.Net;
using System.Net.Http;

namespace ZalveTo.Recruitment.Core.Rest
{
    internal class RestResponse : IRestResponse
    {
        public string RawContent { get; set; }
		/// <summary>
		/// Yields 0 when HttpResponseMessage is null. No HttpStatusCode member has the value 0.
		/// </summary>
		public HttpStatusCode HttpStatusCode => HttpResponseMessage?.StatusCode ?? 0;
		public HttpResponseMessage HttpResponseMessage { get; set; }
		public Exception Exception { get; set; }
    }
}
