using System;

namespace Xamarin.Forms.Extended
{
    public class H264IFrame : H264Frame
    {
        /// <summary>
        /// SPS and PPS are separate segments, so the I-frame payload can arrive without them.
        /// </summary>
        public ArraySegment<byte> SpsSegment { get; }

        public ArraySegment<byte> PpsSegment { get; }

        public H264IFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment, ArraySegment<byte> spsSegment,
            ArraySegment<byte> ppsSegment)
            : base(timestamp, frameSegment)
        {
            this.SpsSegment = spsSegment;
            this.PpsSegment = ppsSegment;
        }
    }
}
