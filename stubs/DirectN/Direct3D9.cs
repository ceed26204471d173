// Stand-in for DirectN: the Direct3D 9 interfaces, enums and HRESULT that the video renderer calls; Direct3D is not on this machine, so nothing here implements the interfaces.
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

    public enum _D3DFORMAT
    {
        D3DFMT_X8R8G8B8 = 22,
    }

    public enum _D3DMULTISAMPLE_TYPE
    {
        D3DMULTISAMPLE_NONE = 0,
    }

    public enum _D3DTEXTUREFILTERTYPE
    {
        D3DTEXF_NONE = 0,
    }

    public interface IDirect3D9
    {
        uint GetAdapterCount();
        IntPtr GetAdapterMonitor(uint adapter);
    }

    public interface IDirect3D9Ex : IDirect3D9
    {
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
