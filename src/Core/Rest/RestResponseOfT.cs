/*
 * Typed form of RestResponse that also carries the deserialized Content.
 */
namespace ZalveTo.Recruitment.Core.Rest
{
    internal class RestResponse<T> : RestResponse, IRestResponse<T>
    {
        public T Content { get; set; }
    }
}
