// Stand-in for Plugin.DeviceInfo: the device's identity. Id comes from APPSOATVE_DEVICE_ID (default
// SV-DEVICE-0001); the rest is read from this machine.
using System;
using System.IO;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android
    }

    public interface IDeviceInfo
    {
        string Id { get; }
        string Version { get; }
        string Manufacturer { get; }
        string Model { get; }
        Platform Platform { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfo();

        class DeviceInfo : IDeviceInfo
        {
            public string Id => Environment.GetEnvironmentVariable("APPSOATVE_DEVICE_ID") is string id && id.Length > 0 ? id : "SV-DEVICE-0001";
            /// <summary>
            /// This is the host operating system's version, not an Android release as the plugin
            /// reports on a device.
            /// </summary>
            public string Version => Environment.OSVersion.Version.ToString();
            public string Manufacturer => Firmware("sys_vendor") ?? "unknown";
            public string Model => Firmware("product_name") ?? Environment.MachineName;
            public Platform Platform => Platform.Android;

            static string Firmware(string name)
            {
                var file = Path.Combine("/sys/class/dmi/id", name);
                return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
            }
        }
    }
}
