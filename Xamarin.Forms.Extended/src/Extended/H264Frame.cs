using System;

namespace Xamarin.Forms.Extended
{
    public abstract class H264Frame : VideoFrame
    {
        /// <summary>
        /// Four-byte H.264 Annex B start code. It is a shared static array, so its contents are
        /// visible to every caller.
        /// </summary>
        public static readonly byte[] StartMarker = { 0, 0, 0, 1 };

        protected H264Frame(TimeSpan timestamp, ArraySegment<byte> frameSegment)
            : base(timestamp, frameSegment)
        {
        }
    }
}
