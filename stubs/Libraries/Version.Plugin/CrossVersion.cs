// Stands in for Version.Plugin: the running app's version, the phone's setting PHONE_APP_VERSION, else read from the entry assembly.
using System;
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
        public string Version => Environment.GetEnvironmentVariable("PHONE_APP_VERSION") ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0.0";
    }
}
