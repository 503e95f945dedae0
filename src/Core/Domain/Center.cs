using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class Center
    {
        public string CenterId { get; set; }

        public Center ()
        {
        }
    }
}
