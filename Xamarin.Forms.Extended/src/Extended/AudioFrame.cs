using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Fixes Type to Audio for every audio frame subclass.
    /// </summary>
    public abstract class AudioFrame : Frame
    {
        protected AudioFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
            : base(timestamp, frameSegment) { }

        public override FrameType Type => FrameType.Audio;
    }
}
