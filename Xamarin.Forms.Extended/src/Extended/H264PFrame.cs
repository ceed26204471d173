using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// H.264 predicted frame. It carries no parameter sets, unlike H264IFrame.
    /// </summary>
    public class H264PFrame : H264Frame
    {
        public H264PFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
            : base(timestamp, frameSegment)
        {
        }
    }
}
