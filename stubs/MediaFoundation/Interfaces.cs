// Stand-in for MediaFoundation.NET: the Media Foundation interfaces, with the members the video decoder calls.
using System;

namespace MediaFoundation
{
    public interface IMFAttributes
    {
        HResult GetGUID(Guid key, out Guid value);
        HResult SetGUID(Guid key, Guid value);
        HResult GetUINT32(Guid key, out int value);
        HResult SetUINT32(Guid key, int value);
    }

    public interface IMFMediaType : IMFAttributes
    {
    }

    public interface IMFActivate : IMFAttributes
    {
    }

    public interface IMFMediaBuffer
    {
        HResult Lock(out IntPtr buffer, out int maxLength, out int currentLength);
        HResult Unlock();
        HResult SetCurrentLength(int currentLength);
    }

    public interface IMFSample : IMFAttributes
    {
        HResult AddBuffer(IMFMediaBuffer buffer);
        HResult SetSampleTime(long sampleTime);
        HResult GetBufferByIndex(int index, out IMFMediaBuffer buffer);
        HResult ConvertToContiguousBuffer(out IMFMediaBuffer buffer);
    }
}
