using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Fixes Type to Video for every video frame subclass.
    /// </summary>
    public abstract class VideoFrame : Frame
    {
        public override FrameType Type => FrameType.Video;

        protected VideoFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
            : base(timestamp, frameSegment)
        {
        }
    }
}
