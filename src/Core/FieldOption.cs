/*
 * One choice of a form's option list: the id sent to the server and the name shown.
 */
namespace ZalveTo.Recruitment.Core
{
    public class FieldOption
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
