// Stands in for Plugin.DeviceInfo: the device's operating-system version.
using System;

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        string Version { get; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; set; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        /// <summary>
        /// Gives the host operating system's version, not a phone's.
        /// </summary>
        public string Version => Environment.OSVersion.Version.ToString();
    }
}
