// Stands in for the Wapps.Forms.Common and Wapps.Utils namespaces, which src imports without using any of their types.
namespace Wapps.Forms.Common
{
    internal static class NamespaceMarker { }
}

namespace Wapps.Utils
{
    internal static class NamespaceMarker { }
}
