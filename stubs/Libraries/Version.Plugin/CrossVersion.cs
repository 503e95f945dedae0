// Stands in for Version.Plugin: the running app's version, read from the entry assembly.
using System.Reflection;

namespace Version.Plugin
{
    public interface IVersion
    {
        string Version { get; }
    }

    public static class CrossVersion
    {
        public static IVersion Current { get; set; } = new VersionImplementation();
    }

    public class VersionImplementation : IVersion
    {
        public string Version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0.0";
    }
}
