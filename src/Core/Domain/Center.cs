/*
 * Holds only a center id string; no JSON attributes are applied.
 */
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core
{
    public class Center
    {
        public string CenterId { get; set; }

        public Center ()
        {
        }
    }
}
