using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// BitsPerCodedSample is fixed at construction. It is stored exactly as given, with no range
    /// check.
    /// </summary>
    public class G726Frame : AudioFrame
    {
        public int BitsPerCodedSample { get; }

        public G726Frame(TimeSpan timestamp, ArraySegment<byte> frameSegment, int bitsPerCodedSample)
            : base(timestamp, frameSegment)
        {
            BitsPerCodedSample = bitsPerCodedSample;
        }
    }
}
