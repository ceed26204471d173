/*
 * Creates, once per process and under a lock, a Direct3D 9Ex context, a device on the adapter
 * whose monitor matches FindAdapterMonitor, and a DXVA2 device manager that the device is
 * registered with. The instances are kept in static fields for use through the rest of this
 * partial class. IsInitialized reports whether InitializeDevice has already entered its setup
 * block. GetMonitorHandle returns whatever AdapterMonitor holds at the time.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using AlveMex.Forms.Platform.WPF;

internal static partial class Direct3DDeviceHelper
{
    [DllImport("user32.dll", ExactSpelling = true)]
    [SuppressUnmanagedCodeSecurity]
    static extern IntPtr GetDesktopWindow();

    [DllImport("user32.dll", ExactSpelling = true)]
    [SuppressUnmanagedCodeSecurity]
    static extern IntPtr MonitorFromWindow(IntPtr hWnd, MonitorFlags flags);

    /// <summary>
    /// With PreserveSig set to false, a failing HRESULT from these native functions is raised as an
    /// exception instead of being returned.
    /// </summary>
    [DllImport("D3D9.DLL", ExactSpelling = true, PreserveSig = false)]
    [SuppressUnmanagedCodeSecurity]
    static extern void Direct3DCreate9Ex(int sdkVersion, out DirectN.IDirect3D9Ex ppD3D);

    [DllImport("dxva2.DLL", ExactSpelling = true, PreserveSig = false)]
    [SuppressUnmanagedCodeSecurity]
    static extern void DXVA2CreateDirect3DDeviceManager9(out int pResetToken, out IDirect3DDeviceManager9 ppDXVAManager);

    private static DirectN.IDirect3D9Ex _d3dContext;
    private static DirectN.IDirect3DDevice9Ex _d3dDevice;
    private static IDirect3DDeviceManager9 _d3dDeviceManager;

    private static DirectN.IDirect3D9Ex D3DContext { get => _d3dContext; set => _d3dContext = value; }
    private static DirectN.IDirect3DDevice9Ex D3DDevice { get => _d3dDevice; set => _d3dDevice = value; }
    private static IDirect3DDeviceManager9 D3DDeviceManager { get => _d3dDeviceManager; set => _d3dDeviceManager = value; }
    private static IntPtr AdapterMonitor { get; set; }
    /// <summary>
    /// Read and written only inside the lock in InitializeDevice, apart from the unlocked read in
    /// IsInitialized.
    /// </summary>
    private static bool Initialized { get; set; } = false;

    private static readonly object lockState = new object ();

    public static IntPtr GetMonitorHandle()
    {
        return AdapterMonitor;
    }

    public static bool IsInitialized()
    {
        return Initialized;
    }

    public static void InitializeDevice()
    {
        // The lock plus the Initialized check makes concurrent or repeated calls run the setup
        // only once.
        lock (lockState)
        {
            if (!IsInitialized())
            {
                // The flag is set before any creation step, so a later call skips the block even
                // if a step below threw.
                Initialized = true;
                Direct3DCreate9Ex(32, out DirectN.IDirect3D9Ex d3d);


                D3DContext = d3d;
                // The monitor handle is looked up first because GetAdapter needs it to choose
                // which adapter the device is created on.
                AdapterMonitor = FindAdapterMonitor();
                GetAdapter(D3DContext, AdapterMonitor, out uint adapter);
                var presentParameters = new DirectN._D3DPRESENT_PARAMETERS_ { BackBufferFormat = DirectN._D3DFORMAT.D3DFMT_UNKNOWN, SwapEffect = DirectN._D3DSWAPEFFECT.D3DSWAPEFFECT_DISCARD, Windowed = true };
                // 0x26 is D3DCREATE_SOFTWARE_VERTEXPROCESSING | D3DCREATE_MULTITHREADED | D3DCREATE_FPU_PRESERVE.
                D3DContext.CreateDeviceEx(adapter, DirectN._D3DDEVTYPE.D3DDEVTYPE_HAL, GetDesktopWindow(), 0x26, ref presentParameters, IntPtr.Zero, out DirectN.IDirect3DDevice9Ex device).ThrowOnError(true);
                D3DDevice = device;

                // The reset token from the manager has to be passed to ResetDevice to register the
                // device with that manager.
                DXVA2CreateDirect3DDeviceManager9(out int resetToken, out IDirect3DDeviceManager9 manager);
                D3DDeviceManager = manager;

                D3DDeviceManager.ResetDevice(D3DDevice, resetToken);
                // AdapterMonitor is replaced by the manager's IUnknown pointer, so after setup
                // GetMonitorHandle returns that pointer rather than the monitor handle used to
                // pick the adapter.
                AdapterMonitor = Marshal.GetIUnknownForObject(D3DDeviceManager);
            }
        }
    }

    /// <summary>
    /// Walks adapters in index order and returns the first one whose monitor equals the given
    /// handle. Example: with three adapters and a match at index 1, adapter becomes 1. If nothing
    /// matches, or an adapter reports a null monitor first, adapter stays 0.
    /// </summary>
    private static void GetAdapter(DirectN.IDirect3D9 d3d, IntPtr monitor, out uint adapter)
    {
        uint adapterCount = 0;
        adapter = 0;

        adapterCount = d3d.GetAdapterCount();

        for (uint i = 0; i < adapterCount; ++i)
        {
            IntPtr thisMonitor = d3d.GetAdapterMonitor(i);
            if (thisMonitor == IntPtr.Zero)
                break;

            if (thisMonitor == monitor)
            {
                adapter = i;
                break;
            }
        }
    }
}
