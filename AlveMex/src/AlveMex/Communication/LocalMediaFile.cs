/*
 * Acts as a camera connection for local media that always reports itself connected and turns its
 * codec into stream properties for a given source. A shared FFmpeg instance backs the static
 * RaiseOnConnected, which fires Connected on it. Fetching a poster or a stream throws
 * NotSupportedException, and taking a snapshot finishes at once.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace AlveMex.Communication
{
    class LocalMediaFile : ICameraConnection
    {
        /// <summary>
        /// Because this uses FFmpeg, GetStreamProperties on it always gives the Rtsp decoder.
        /// </summary>
        internal static readonly LocalMediaFile Current = new LocalMediaFile(IPCameraCodec.FFmpeg);

        public static void RaiseOnConnected()
        {
            try
            {
                // If a handler throws, the exception is discarded, and handlers after it in the
                // list do not run.
                Current.OnConnected(EventArgs.Empty);
            }
            catch
            {
            }
        }

        public event EventHandler Connected;

        public bool IsConnected => true;

        public IPCameraCodec Codec { get; }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public StreamProperties GetStreamProperties(string source)
        {
            // Any codec other than FFmpeg maps to Mjpeg.
            var streamDecoder = this.Codec == IPCameraCodec.FFmpeg
                ? StreamDecoder.Rtsp
                : StreamDecoder.Mjpeg;
            return new StreamProperties
            {
                Codec = streamDecoder,
                Url = source
            };
        }

        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            // Returns an already completed task, so no snapshot is taken.
            return Task.FromResult(0);
        }

        public Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public LocalMediaFile(IPCameraCodec codec)
        {
            this.Codec = codec;
        }

        public virtual void OnConnected(EventArgs e)
        {
            // With no subscribers, the null-conditional skips the call instead of throwing.
            this.Connected?.Invoke(this, e);
        }
    }
}
