using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// The segment points into the caller's array and does not copy it. Later writes to that array
    /// show through in the frame.
    /// </summary>
    public abstract class Frame
    {
        public TimeSpan Timestamp { get; }
        public ArraySegment<byte> FrameSegment { get; }

        protected Frame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
        {
            Timestamp = timestamp;
            FrameSegment = frameSegment;
        }

        public abstract FrameType Type { get; }
    }
}
