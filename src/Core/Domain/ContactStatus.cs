/*
 * Status option with JSON names contactStatusId and status; ToString returns Name, so the object
 * displays as its status text.
 */
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core
{
    public class ContactStatus
    {
        [JsonProperty(PropertyName = "contactStatusId")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Name { get; set; }

        public ContactStatus()
        {

        }

        public override string ToString()
        {
            return Name;
        }
    }
}
