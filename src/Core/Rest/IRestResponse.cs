/*
 * Read-only view of a finished REST call, implemented by RestResponse. It carries the status, the
 * response message, the raw text when requested, and any exception thrown during the call. In
 * RestResponse the status reads 0 whenever no response message was stored, so Exception and
 * HttpResponseMessage tell more in that case.
 */
using System;
using System.Net;
using System.Net.Http;

namespace ZalveTo.Recruitment.Core.Rest
{
    public interface IRestResponse
    {
        /// <summary>
        /// If requested, this is the raw content received in the response.
        /// </summary>
        string RawContent { get; }

        /// <summary>
        /// The status of the HTTP call.
        /// </summary>
        HttpStatusCode HttpStatusCode { get;} 

        /// <summary>
        /// The underlying Http response message.
        /// </summary>
        HttpResponseMessage HttpResponseMessage { get; }

        /// <summary>
        /// An exception (if one was thrown while calling the rest api).
        /// </summary>
        Exception Exception { get; }
    }
}
