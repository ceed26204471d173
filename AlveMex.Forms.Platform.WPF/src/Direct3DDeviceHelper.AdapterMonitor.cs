using System;

internal static partial class Direct3DDeviceHelper
{
    /// <summary>
    /// Monitor of the desktop window (the primary one) and the Direct3D adapter that shows it.
    /// </summary>
    private static IntPtr FindAdapterMonitor()
    {
        IntPtr monitor = MonitorFromWindow(GetDesktopWindow(), MonitorFlags.DefaultToPrimary);
        GetAdapter(D3DContext, monitor, out uint adapter);
        return D3DContext.GetAdapterMonitor(adapter);
    }
}

internal enum MonitorFlags
{
    DefaultToNull = 0,
    DefaultToPrimary = 1,
    DefaultToNearest = 2,
}

/// <summary>
/// The DXVA2 device manager that hands the Direct3D device to a decoder.
/// </summary>
internal interface IDirect3DDeviceManager9
{
    void ResetDevice(DirectN.IDirect3DDevice9 device, int resetToken);
}
