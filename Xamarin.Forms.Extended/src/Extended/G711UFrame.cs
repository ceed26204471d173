using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// G.711 μ-law frame. It uses the 8000 Hz mono defaults from G711Frame.
    /// </summary>
    public class G711UFrame : G711Frame
    {
        public G711UFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
            : base(timestamp, frameSegment) { }
    }
}
