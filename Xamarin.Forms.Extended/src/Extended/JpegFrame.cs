using System;

namespace Xamarin.Forms.Extended
{
    public class JpegFrame : VideoFrame
    {
        /// <summary>
        /// JPEG start-of-image and end-of-image markers. Width and height are stored exactly as
        /// given.
        /// </summary>
        public static readonly byte[] StartMarkerBytes = { 0xff, 0xd8 };
        public static readonly byte[] EndMarkerBytes = { 0xff, 0xd9 };

        public int Width { get; }

        public int Height { get; }

        public JpegFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment, int width, int height) : base(timestamp, frameSegment)
        {
            this.Width = width;
            this.Height = height;
        }
    }
}
