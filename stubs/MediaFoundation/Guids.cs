// Stand-in for MediaFoundation.NET: media type, attribute and service keys. Subtypes use the FourCC GUID form; the other keys are only told apart by name here.
using System;
using System.Security.Cryptography;
using System.Text;

namespace MediaFoundation
{
    public static class MFMediaType
    {
        public static readonly Guid Video = FourCC("vids");
        public static readonly Guid H264 = FourCC("H264");
        public static readonly Guid MJPG = FourCC("MJPG");
        public static readonly Guid NV12 = FourCC("NV12");
        public static readonly Guid RGB24 = FromCode(20);

        static Guid FourCC(string code) => FromCode(BitConverter.ToInt32(Encoding.ASCII.GetBytes(code), 0));

        static Guid FromCode(int code) => new Guid(code, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
    }

    public static class MFAttributesClsid
    {
        public static readonly Guid MF_MT_MAJOR_TYPE = KeyGuid.Of(nameof(MF_MT_MAJOR_TYPE));
        public static readonly Guid MF_MT_SUBTYPE = KeyGuid.Of(nameof(MF_MT_SUBTYPE));
        public static readonly Guid MF_MT_FRAME_SIZE = KeyGuid.Of(nameof(MF_MT_FRAME_SIZE));
        public static readonly Guid MF_MT_DEFAULT_STRIDE = KeyGuid.Of(nameof(MF_MT_DEFAULT_STRIDE));
        public static readonly Guid MF_LOW_LATENCY = KeyGuid.Of(nameof(MF_LOW_LATENCY));
        public static readonly Guid MF_SA_D3D_AWARE = KeyGuid.Of(nameof(MF_SA_D3D_AWARE));
    }

    public static class MFServices
    {
        public static readonly Guid MR_BUFFER_SERVICE = KeyGuid.Of(nameof(MR_BUFFER_SERVICE));
    }

    static class KeyGuid
    {
        internal static Guid Of(string name) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name)));
    }
}

namespace MediaFoundation.Misc
{
    public class MFTRegisterTypeInfo
    {
        public Guid guidMajorType;
        public Guid guidSubtype;
    }
}
