// Stand-in for Xamarin.Essentials AppInfo and DeviceInfo: the version of the running program and of the operating system.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }

    public static class DeviceInfo
    {
        public static Version Version => Environment.OSVersion.Version;
    }
}
