/*
 * Error body from the API; the calls read only its Message after a failed request.
 */
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class ApiError
    {
        public string Message { get; set; }


        public ApiError()
        { }
    }
}
