/*
 * Describes one REST call: the path relative to the client's base address, the HTTP method (GET
 * unless set), query parameters and an optional body sent as JSON.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace ZalveTo.Recruitment.Core.Rest
{
    public class RestRequest
    {
        public RestRequest(string relativePath)
        {
            // RestClient trims leading '/' from this path and joins it to the base address without
            // its trailing '/'. For example, "api/" and "/Orders/" give "api/Orders/".
            RelativePath = relativePath;
        }

        public string RelativePath { get; }
        public HttpMethod Method { get; private set; } = HttpMethod.Get;
        /// <summary>
        /// AddParameter writes through the indexer, so adding a name twice keeps only the last
        /// value. RestClient appends ToQueryString only when Count is above zero.
        /// </summary>
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Null means the request has no body. Otherwise RestClient serializes it with
        /// JsonNetSerializer into StringContent, using ContentEncoding and ContentMediaType.
        /// </summary>
        public object Content { get; private set; }
        public string ContentMediaType { get; private set; } = "application/json";
        public Encoding ContentEncoding { get; private set; } = Encoding.UTF8;

        public void AddParameter(string name, string value)
        {
            Parameters[name] = value;
        }

        public RestRequest WithHttpMethod(HttpMethod method)
        {
            Method = method;
            return this;
        }

        public RestRequest WithContent(object content)
        {
            Content = content;
            return this;
        }

        public RestRequest WithContentMediaType(string mediaType)
        {
            ContentMediaType = mediaType;
            return this;
        }

        /// <summary>
        /// The encoding is used only when Content is not null.
        /// </summary>
        public RestRequest WithContentEnconding(Encoding encoding)
        {
            ContentEncoding = encoding;
            return this;
        }
    }
}
