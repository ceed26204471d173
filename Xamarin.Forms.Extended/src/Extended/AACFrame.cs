using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// AAC audio frame. ConfigSegment travels separately from the frame payload in FrameSegment.
    /// </summary>
    public class AACFrame : AudioFrame
    {
        public ArraySegment<byte> ConfigSegment { get; }

        public AACFrame(TimeSpan timestamp, ArraySegment<byte> frameBytes, ArraySegment<byte> configSegment)
            : base(timestamp, frameBytes)
        {
            this.ConfigSegment = configSegment;
        }
    }
}
