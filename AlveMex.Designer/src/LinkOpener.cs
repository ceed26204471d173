/*
 * Opens the online manual page for a control or data type in the default browser, along with fixed
 * help and feedback pages.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;

public static class LinkOpener
{
    /// <summary>
    /// Maps a type to a manual page path. The digital clock, matched by name, gets Clock; device
    /// sources, devices, device variables and their subclasses share Devices/Sources; other types
    /// use their lowercased name, so Button gives button. A null type also gives Devices/Sources.
    /// </summary>
    static string GetPage(Type type) 
    {
        if (type != null)
        {
            if (type.Name == nameof(AlveMex.Controls.DigitalClock))
            {
                return "Clock";
            }
            if (typeof(AlveMex.Data.BaseDeviceSource).IsAssignableFrom(type) ||
                typeof(AlveMex.Data.Device).IsAssignableFrom(type) ||
                typeof(AlveMex.Data.BaseDeviceVariable).IsAssignableFrom(type))
            {
                return "Devices/Sources";
            }
            return type.Name.ToLower();
        }
        return "Devices/Sources";
    }

    public static void OpenTypeDocumentation(Type type)
    {
        // A URL opens through the shell (the default browser).
        Process.Start(new ProcessStartInfo("https://torlelor.nl/controloracle/manual/#/" + GetPage(type)) { UseShellExecute = true });
    }

    public static void OpenHelp()
    {
        Process.Start(new ProcessStartInfo("https://www.youtube.com/watch?v=1oDr447WNAI") { UseShellExecute = true });
    }

    public static void OpenFeedback()
    {
        Process.Start(new ProcessStartInfo("https://torlelor.nl/controloracle/releases.html") { UseShellExecute = true });
    }
}
