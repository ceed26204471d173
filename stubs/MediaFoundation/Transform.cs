// Stand-in for MediaFoundation.NET: the transform (MFT) interface, its flags and structures, and the decoder classes, which throw PlatformNotSupportedException when created.
using System;

namespace MediaFoundation.Transform
{
    public static class MFTransformCategory
    {
        public static readonly Guid MFT_CATEGORY_VIDEO_DECODER = KeyGuid.Of(nameof(MFT_CATEGORY_VIDEO_DECODER));
    }

    [Flags]
    public enum MFT_EnumFlag
    {
        None = 0,
        SyncMFT = 0x1,
    }

    [Flags]
    public enum MFTOutputDataBufferFlags
    {
        None = 0,
    }

    [Flags]
    public enum MFTOutputStreamInfoFlags
    {
        None = 0,
        ProvidesSamples = 0x100,
    }

    [Flags]
    public enum MFTProcessOutputFlags
    {
        None = 0,
    }

    [Flags]
    public enum MFTSetTypeFlags
    {
        None = 0,
    }

    [Flags]
    public enum MFTInputStatusFlags
    {
        None = 0,
        AcceptData = 0x1,
    }

    public enum MFTMessageType
    {
        CommandFlush,
        SetD3DManager,
        NotifyBeginStreaming,
        NotifyStartOfStream,
    }

    public struct MFTOutputStreamInfo
    {
        public int dwFlags;
        public int cbSize;
        public int cbAlignment;
    }

    public struct MFTOutputDataBuffer
    {
        public int dwStreamID;
        public IntPtr pSample;
        public MFTOutputDataBufferFlags dwStatus;
        public object pEvents;
    }

    public interface IMFTransform
    {
        HResult GetOutputStreamInfo(int outputStreamId, out MFTOutputStreamInfo streamInfo);
        HResult GetAttributes(out IMFAttributes attributes);
        HResult GetOutputAvailableType(int outputStreamId, int typeIndex, out IMFMediaType type);
        HResult SetInputType(int inputStreamId, IMFMediaType type, MFTSetTypeFlags flags);
        HResult SetOutputType(int outputStreamId, IMFMediaType type, MFTSetTypeFlags flags);
        HResult GetInputStatus(int inputStreamId, out MFTInputStatusFlags flags);
        HResult ProcessMessage(MFTMessageType message, IntPtr param);
        HResult ProcessInput(int inputStreamId, IMFSample sample, int flags);
        HResult ProcessOutput(MFTProcessOutputFlags flags, int outputBufferCount, MFTOutputDataBuffer[] outputSamples, out int status);
    }

    public class MSH264DecoderMFT
    {
        public MSH264DecoderMFT() => throw new PlatformNotSupportedException("The Media Foundation H.264 decoder is not available.");
    }

    public class MSMJPGDecoderMFT
    {
        public MSMJPGDecoderMFT() => throw new PlatformNotSupportedException("The Media Foundation MJPEG decoder is not available.");
    }

    public class VideoProcessorMFT
    {
        public VideoProcessorMFT() => throw new PlatformNotSupportedException("The Media Foundation video processor is not available.");
    }
}
