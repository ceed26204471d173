// Stand-in for DirectN: the Direct3D 9 interfaces, enums, present parameters and HRESULT that the video renderer calls; Direct3D is not on this machine, so nothing here implements the interfaces.
using System;
using System.Runtime.InteropServices;

namespace DirectN
{
    public struct HRESULT
    {
        public HRESULT(int value)
        {
            Value = value;
        }

        public int Value { get; }

        /// <summary>
        /// Returns the exception for a failing value; with throwOnError it is thrown instead.
        /// Success values give null.
        /// </summary>
        public Exception ThrowOnError(bool throwOnError)
        {
            if (Value >= 0)
                return null;

            var exception = new COMException("Direct3D call failed: 0x" + Value.ToString("X8"), Value);
            if (throwOnError)
                throw exception;
            return exception;
        }
    }

    public enum _D3DDEVTYPE
    {
        D3DDEVTYPE_HAL = 1,
    }

    public enum _D3DFORMAT
    {
        D3DFMT_UNKNOWN = 0,
        D3DFMT_X8R8G8B8 = 22,
    }

    public enum _D3DMULTISAMPLE_TYPE
    {
        D3DMULTISAMPLE_NONE = 0,
    }

    public enum _D3DSWAPEFFECT
    {
        D3DSWAPEFFECT_DISCARD = 1,
    }

    public enum _D3DTEXTUREFILTERTYPE
    {
        D3DTEXF_NONE = 0,
    }

    public struct _D3DPRESENT_PARAMETERS_
    {
        public _D3DFORMAT BackBufferFormat;
        public _D3DSWAPEFFECT SwapEffect;
        public bool Windowed;
    }

    public interface IDirect3D9
    {
        uint GetAdapterCount();
        IntPtr GetAdapterMonitor(uint adapter);
    }

    public interface IDirect3D9Ex : IDirect3D9
    {
        HRESULT CreateDeviceEx(uint Adapter, _D3DDEVTYPE DeviceType, IntPtr hFocusWindow, uint BehaviorFlags, ref _D3DPRESENT_PARAMETERS_ pPresentationParameters, IntPtr pFullscreenDisplayMode, out IDirect3DDevice9Ex ppReturnedDeviceInterface);
    }

    public interface IDirect3DSurface9
    {
        HRESULT GetDevice(out IDirect3DDevice9 device);
    }

    public interface IDirect3DDevice9
    {
        HRESULT CreateRenderTarget(uint width, uint height, _D3DFORMAT format, _D3DMULTISAMPLE_TYPE multiSample, uint multisampleQuality, bool lockable, out IDirect3DSurface9 surface, IntPtr sharedHandle);
        HRESULT StretchRect(IDirect3DSurface9 sourceSurface, IntPtr sourceRect, IDirect3DSurface9 destSurface, IntPtr destRect, _D3DTEXTUREFILTERTYPE filter);
    }

    public interface IDirect3DDevice9Ex : IDirect3DDevice9
    {
    }
}
