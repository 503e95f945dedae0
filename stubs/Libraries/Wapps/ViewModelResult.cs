// Stands in for Wapps.Core's result type that a view model hands to its page (code and message).
namespace Wapps.Core
{
    public class ViewModelResult
    {
        public string Code { get; protected set; }
        public virtual string Message { get; protected set; }
    }
}
