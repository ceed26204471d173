// Stand-in for Xamarin.Essentials AppInfo and DeviceInfo: the version of the running program and of the operating system; the WPF form's WPFVersion.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

        /// <summary>The WPF form of the package: the version the host program sets.</summary>
        public static string WPFVersion { get; set; }
    }

    public static class DeviceInfo
    {
        public static Version Version => Environment.OSVersion.Version;
    }
}
