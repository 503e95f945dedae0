/*
 * Parses a JSON string into an object of type T with Json.NET on a thread-pool task. It mirrors
 * JsonNetSerializer, including the optional DateFormat.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core.Rest.Deserialization
{
    public class JsonNetDeserializer : IDeserialiazer
    {
        public string RootElement { get; set; }

        public string DateFormat { get; set; }

        public async Task<T> DeserializeAsync<T>(string value) where T : class
        {
            // The returned task is awaited, so parse errors from Json.NET reach the caller as
            // exceptions.
            return await Task.Run<T>(() =>
            {
                // With a null DateFormat, Json.NET's default date parsing is used. Otherwise new
                // settings carry the given format string.
                if (DateFormat != null)
                {
                    var settings = new JsonSerializerSettings { DateFormatString = DateFormat };
                    return JsonConvert.DeserializeObject<T>(value, settings);
                }

                return JsonConvert.DeserializeObject<T>(value);
            });
        }
    }
}
