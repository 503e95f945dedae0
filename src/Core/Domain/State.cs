/*
 * A state of the country; pickers show its name.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class State
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
