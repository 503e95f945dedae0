/*
 * A cache of objects kept as JSON in the application's saved properties.
 */
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Service;

namespace ZalveTo.Recruitment.Forms.Utils
{
    public class PropertiesCache : IPropertiesCache
    {
        public T GetFromCache<T>(string key) where T : class
        {
            // A missing key returns null; a stored value that is not a string makes the cast
            // throw.
            return Xamarin.Forms.Application.Current.Properties.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>((string)json) : null;
        }

        public void SaveInCache<T>(string key, T value) where T : class
        {
            // Replaces any earlier value under the key; a null value is stored as the JSON text
            // null and reads back as null.
            Xamarin.Forms.Application.Current.Properties[key] = JsonConvert.SerializeObject(value);
        }

        public void ClearCache(string key)
        {
            // Removing a key that is not there does nothing.
            Xamarin.Forms.Application.Current.Properties.Remove(key);
        }
    }
}
