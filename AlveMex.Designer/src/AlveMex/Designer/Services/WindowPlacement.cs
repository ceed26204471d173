/*
 * Saves and restores a window's position, size and state as XML text. It does this by passing the
 * Win32 WINDOWPLACEMENT structure between GetWindowPlacement, an XmlSerializer and
 * SetWindowPlacement. GetPlacement produces the string that SetPlacement accepts later. The Window
 * overloads take the native handle from WindowInteropHelper, and that handle is zero until the
 * window's handle exists.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Designer.Services;

public static class WindowPlacement
{
    static readonly Encoding encoding = new UTF8Encoding ();
    static readonly XmlSerializer serializer = new XmlSerializer (typeof(WINDOWPLACEMENT), new[] { typeof(WINDOWPLACEMENT) });
    const int SW_SHOWNORMAL = 1;
    const int SW_SHOWMINIMIZED = 2;

    [DllImport("user32.dll")]
    static extern bool SetWindowPlacement (IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

    [DllImport("user32.dll")]
    static extern bool GetWindowPlacement (IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

    public static void SetPlacement (IntPtr windowHandle, string placementXml)
    {
        if (string.IsNullOrEmpty (placementXml))
            return;
        var data = encoding.GetBytes (placementXml);
        // Malformed XML makes the serializer throw InvalidOperationException, and the window is
        // then left as it is.
        try
        {
            WINDOWPLACEMENT placement;
            using var stream = new MemoryStream (data);
            placement = (WINDOWPLACEMENT) serializer.Deserialize (stream);
            // The API needs length set to the structure size, and flags are cleared. A saved
            // minimized state is restored as normal so the window does not reopen minimized.
            placement.length = Marshal.SizeOf (typeof(WINDOWPLACEMENT));
            placement.flags = 0;
            placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);
            SetWindowPlacement (windowHandle, ref placement);
        }
        catch (InvalidOperationException)
        {
            // Parsing placement XML failed. Fail silently.
        }
    }

    public static string GetPlacement (IntPtr windowHandle)
    {
        WINDOWPLACEMENT placement = new WINDOWPLACEMENT ();
        _ = GetWindowPlacement (windowHandle, out placement);
        using var memoryStream = new MemoryStream ();
        using var xmlTextWriter = new XmlTextWriter (memoryStream, Encoding.UTF8);
        serializer.Serialize (xmlTextWriter, placement);
        byte[] xmlBytes = memoryStream.ToArray();
        return encoding.GetString(xmlBytes);
    }

    public static void SetPlacement (this Window window, string placementXml)
        => SetPlacement (new WindowInteropHelper (window).Handle, placementXml);

    public static string GetPlacement (this Window window)
        => GetPlacement (new WindowInteropHelper (window).Handle);
}
