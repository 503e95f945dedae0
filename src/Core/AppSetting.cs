/*
 * Holds one key/value application setting, mapped to the JSON names appSettingsId, key and value;
 * both constructors set Id to -1, and SendSettingsAPICall sends it to /AppSettings/.
 */
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core
{
    public class AppSetting
    {
        public AppSetting()
        {
            Id = -1; // Means "none"
        }

        public AppSetting(string key)
        {
            Key = key;
            Id = -1; // Means "none"
        }

        [JsonProperty(PropertyName = "appSettingsId")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
