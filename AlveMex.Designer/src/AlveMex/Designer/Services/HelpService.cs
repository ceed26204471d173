/*
 * Opens documentation pages with the shell's default handler and picks the page from a type. A
 * type named Plugin maps to a fixed page. Device sources, devices, device variables and their
 * subtypes, as well as null, map to another fixed page. Any other type uses its lowercased name.
 */
using System;
using System.Diagnostics;
using AlveMex.Data;

namespace AlveMex.Designer.Services;

public static class HelpService
{
    static string GetHelpPage (Type type)
    {
        if (type is not null)
        {
            if (type.Name == "Plugin")
                return "plugins";
            if (typeof (BaseDeviceSource).IsAssignableFrom(type) || typeof (Device).IsAssignableFrom(type) || typeof (BaseDeviceVariable).IsAssignableFrom(type))
                return "capabilities";
            return type.Name.ToLower();
        }
        return "capabilities";
    }

    public static void ShowHelp (Type type)
        => OpenUrl($"https://docs.example/docs/{GetHelpPage(type)}");

    public static void ShowHelp ()
        => OpenUrl("https://docs.example/docs/capabilities");

    public static void ShowHowToPublish()
        => OpenUrl("https://video.example/how-to-publish");

    /// <summary>
    /// UseShellExecute lets the shell open the URL instead of running it as an executable.
    /// </summary>
    static void OpenUrl (string url)
        => Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
}
