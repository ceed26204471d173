using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// G.711 A-law frame. It uses the 8000 Hz mono defaults from G711Frame.
    /// </summary>
    public class G711AFrame : G711Frame
    {
        public G711AFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
            : base(timestamp, frameSegment) { }
    }
}
