/*
 * Turns an object into a JSON string with Json.NET inside a separate task that the method awaits.
 * If DateFormat is set, it is used for date values.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core.Rest.Serialization
{
    public class JsonNetSerializer : ISerialiazer
    {
        public string RootElement { get; set; }

        public string DateFormat { get; set; }

        public async Task<string> SerializeAsync<T>(T obj) where T : class
        {
            return await Task.Factory.StartNew<string>(() =>
            {
                // A null DateFormat leaves Json.NET's default date output. Any other value builds
                // fresh settings with that format string on every call.
                if (DateFormat != null)
                {
                    var settings = new JsonSerializerSettings {DateFormatString = DateFormat};
                    return JsonConvert.SerializeObject(obj, settings);
                }

                // Json.NET exceptions raised inside the task come back to the caller through the
                // await.
                return JsonConvert.SerializeObject(obj);
            });
        }
    }
}
