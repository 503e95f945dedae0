// Stands in for Wapps.Core's argument dictionary passed to navigation.
namespace Wapps.Core
{
    public class Dictionary : System.Collections.Generic.Dictionary<string, object>
    {
    }
}
