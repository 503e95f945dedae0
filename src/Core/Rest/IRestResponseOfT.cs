/*
 * Typed form of IRestResponse that also carries the deserialized Content.
 */
using System;
using System.Net;
using System.Net.Http;

namespace ZalveTo.Recruitment.Core.Rest
{
    /// <summary>
    /// The out modifier makes the interface covariant, so for reference types an
    /// IRestResponse&lt;Derived&gt; can be used where IRestResponse&lt;Base&gt; is expected.
    /// </summary>
    public interface IRestResponse<out TContent>
    {
        TContent Content { get; }
        string RawContent { get; }

        HttpStatusCode HttpStatusCode { get; }

        HttpResponseMessage HttpResponseMessage { get; }

        Exception Exception { get; }
    }
}
