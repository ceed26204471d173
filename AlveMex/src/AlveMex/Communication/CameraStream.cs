/*
 * Holds camera stream settings and one received camera item. The item is either an open stream,
 * with an optional boundary and media type, or an already decoded bitmap object; StreamProperties
 * only carries values, while CameraStream owns its stream and releases it when disposed.
 */
namespace AlveMex.Communication
{
    using System;
    using System.IO;
    using System.Net;

    internal enum StreamDecoder
    {
        Mjpeg,
        Rtsp,
        Hls
    }

    internal class StreamProperties
    {
        public StreamDecoder Codec { get; set; }
        public bool ShowTimestamp { get; set; }
        public bool ShowPoster { get; set; }
        public int RefreshRate { get; set; } = -1;
        public bool IsSnapshot { get; set; }
        public string Url { get; set; }
        public NetworkCredential Credentials { get; set; }
    }

    internal class CameraStream : IDisposable
    {
        private bool _isDisposed;

        public object NativeBitmap { get; set; }
        public Stream Stream { get; }
        public string Boundary { get; }
        public string MediaType { get; }
        public string Timestamp { get; set; }

        /// <summary>
        /// Used when data arrives as a stream; boundary and media type stay null unless given, and
        /// NativeBitmap stays null until it is set.
        /// </summary>
        public CameraStream(Stream stream, string boundary = null, string mediaType = null)
        {
            Stream = stream;
            Boundary = boundary;
            MediaType = mediaType;
        }

        public CameraStream(object nativeBitmap)
        {
            NativeBitmap = nativeBitmap;
        }

        /// <summary>
        /// Repeated calls do nothing because of the flag; the stream is disposed here, so callers
        /// must not keep reading it afterwards.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                Stream?.Dispose();
                NativeBitmap = null;
                _isDisposed = true;
            }
        }
    }
}
