// Stand-in for MediaFoundation.NET: Windows Media Foundation is not on this machine, so every MFExtern call throws PlatformNotSupportedException.
using System;
using System.Runtime.InteropServices;
using MediaFoundation.Misc;
using MediaFoundation.Transform;

namespace MediaFoundation
{
    public enum HResult
    {
        S_OK = 0,
        MF_E_TRANSFORM_STREAM_CHANGE = unchecked((int)0xC00D6D61),
        MF_E_TRANSFORM_NEED_MORE_INPUT = unchecked((int)0xC00D6D72),
    }

    public enum MFStartup
    {
        Full = 0,
    }

    public static class MFError
    {
        /// <summary>
        /// Negative results are failures and throw; S_OK and other success codes pass.
        /// </summary>
        public static void ThrowExceptionForHR(HResult hr)
        {
            if ((int)hr < 0)
                throw new COMException("Media Foundation call failed: " + hr, (int)hr);
        }
    }

    public static class MFExtern
    {
        static PlatformNotSupportedException NotAvailable() =>
            new PlatformNotSupportedException("Windows Media Foundation is not available.");

        public static HResult MFStartup(int version, MFStartup flags) => throw NotAvailable();

        public static HResult MFTEnumEx(Guid category, MFT_EnumFlag flags, MFTRegisterTypeInfo inputType, MFTRegisterTypeInfo outputType, out IMFActivate[] activates, out int count) => throw NotAvailable();

        public static HResult MFCreateSample(out IMFSample sample) => throw NotAvailable();

        public static HResult MFCreateMemoryBuffer(int maxLength, out IMFMediaBuffer buffer) => throw NotAvailable();

        public static HResult MFCreateMediaType(out IMFMediaType mediaType) => throw NotAvailable();

        public static HResult MFGetService(object instance, Guid service, Guid riid, out object result) => throw NotAvailable();

        public static HResult MFGetAttributeSize(IMFAttributes attributes, Guid key, out int width, out int height) => throw NotAvailable();

        public static HResult MFSetAttributeSize(IMFAttributes attributes, Guid key, int width, int height) => throw NotAvailable();
    }
}
