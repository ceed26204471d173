using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// SampleRate defaults to 8000 and Channels to 1. Both stay writable after construction.
    /// </summary>
    public abstract class G711Frame : AudioFrame
    {
        public int SampleRate { get; set; } = 8000;
        public int Channels { get; set; } = 1;

        protected G711Frame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
            : base(timestamp, frameSegment) { }
    }
}
