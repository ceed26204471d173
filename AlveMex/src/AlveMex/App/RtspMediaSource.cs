/*
 * Feeds video frames from an RTSP camera stream into the media frame source it extends. Start ends
 * any earlier session, connects with the stream's credentials, checks whether the video track is
 * H.264 or MJPEG and keeps the connected client. Play then hands that client to a background task,
 * which receives until the token is cancelled or the connection fails. Each received raw frame is
 * wrapped as an H.264 I-frame, an H.264 P-frame or a JPEG frame and passed on. Stop cancels the
 * token and releases any client still held.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using AlveMex.Data;

using RtspClientSharp;
using RtspClientSharp.RawFrames.Video;
using System.Threading;
using AlveMex.Communication;

namespace AlveMex.App
{
    class RtspMediaSource : MediaFrameSource
    {
        /// <summary>
        /// Holds the connected client only between Start and Play. Play moves it to the worker task
        /// and clears this field.
        /// </summary>
        private RtspClient? _rtspClient;
        private StreamProperties _cameraConnection;

        private CancellationTokenSource? _cancellationTokenSource;
        /// <summary>
        /// Guards Play, so a second call doesn't start another worker for the same session.
        /// </summary>
        private bool _isPlaying = false;
        private string _url;
        public RtspMediaSource(string url, StreamProperties cameraConnection) : base()
        {
            _url = url;
            _cameraConnection = cameraConnection;
        }

        /// <summary>
        /// After Play the worker owns its client, so that client is stopped by cancelling the token
        /// and the worker disposes it. A client still waiting here is disposed directly.
        /// </summary>
        private void Cancel()
        {
            _isPlaying = false;
            if (_cancellationTokenSource != null)
            {
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
            if (_rtspClient != null)
            {
                DisposeClient(_rtspClient);
                _rtspClient = null;
            }
        }

        private void DisposeClient(RtspClient rtsp)
        {
            _isPlaying = false;
            try
            {
                // Unsubscribing first keeps frames from arriving during disposal. Any exception
                // thrown while tearing down is swallowed.
                rtsp.FrameReceived -= OnFrameReceived;
                rtsp.Dispose();
            }
            catch
            {

            }
        }

        void OnFrameReceived(object sender, RtspClientSharp.RawFrames.RawFrame frame)
        {
            VideoFrame? videoFrame = null;
            // Any raw frame other than these three kinds is dropped.
            if (frame is RawH264IFrame frameH264Iframe)
            {
                videoFrame = new H264IFrame(frameH264Iframe.TimeOffset, frameH264Iframe.FrameSegment, frameH264Iframe.SpsSegment, frameH264Iframe.PpsSegment);
            }
            else if (frame is RawH264PFrame frameH264PFrame)
            {
                videoFrame = new H264PFrame(frameH264PFrame.TimeOffset, frameH264PFrame.FrameSegment);
            }
            else if (frame is RawJpegFrame frameJpeg)
            {
                videoFrame = new JpegFrame(frameJpeg.TimeOffset, frameJpeg.FrameSegment, frameJpeg.Width, frameJpeg.Height);
            }
            if (videoFrame != null)
            {
                // Passes the wrapped frame to the OnFrameReceived overload that takes a
                // VideoFrame.
                OnFrameReceived(videoFrame);
            }
        }

        public override void Play()
        {
            base.Play();
            // Without a token source, that is before Start or after Stop, only base.Play runs.
            if (!_isPlaying)
            {
                if (_cancellationTokenSource != null)
                {
                    _isPlaying = true;
                    var token = _cancellationTokenSource.Token;
                    // The token and client are copied to locals before the field is cleared, so a
                    // later Cancel leaves this client to the worker.
                    var rtspClient = _rtspClient;
                    _rtspClient = null;
                    Task.Run(() => { return WorkerTask(rtspClient, token); });
                }
            }
        }

        public async Task Start()
        {
            // Ends any previous session before a new connection is made.
            Cancel();
            
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;

            UriBuilder uriBuilder = new UriBuilder(_url);
            // User name and password are removed from the address, so credentials come only from
            // the stream properties. When those are null, the address-only parameters are used.
            uriBuilder.UserName = null;
            uriBuilder.Password = null;
            Uri uri = uriBuilder.Uri;
            var credentials = _cameraConnection.Credentials;
            var connectionParameters = credentials == null ? new ConnectionParameters(uri) : new ConnectionParameters(uri,credentials);
            connectionParameters.RequiredTracks = RequiredTracks.Video;
            // Only the video track is requested, and a receive fails after 20 seconds without
            // data.
            connectionParameters.ReceiveTimeout = TimeSpan.FromSeconds(20);


            var rtspClient = new RtspClient(connectionParameters);
            rtspClient.FrameReceived += OnFrameReceived;
            try
            {
                await rtspClient.ConnectAsync(token);
                var videoCodec = rtspClient.Tracks.Where(x => x.Codec is RtspClientSharp.Codecs.Video.VideoCodecInfo).FirstOrDefault()?.Codec;
                if (videoCodec is RtspClientSharp.Codecs.Video.H264CodecInfo)
                {
                    VideoCodec = VideoCodec.H264;
                }
                else if (videoCodec is RtspClientSharp.Codecs.Video.MJPEGCodecInfo)
                {
                    VideoCodec = VideoCodec.MJPEG;
                }
                else
                {
                    // If no track has an H.264 or MJPEG codec, Start fails.
                    throw new Exception("Video codec not found");
                }
                _rtspClient = rtspClient;
            }
            catch
            {
                // On any failure the new client is released and the exception goes on to the
                // caller, so no client is left held.
                DisposeClient(rtspClient);
                throw;
            }
        }

        public void Stop()
        {
            Cancel();
        }

        private async Task WorkerTask(RtspClient? rtsp, CancellationToken cancellationToken)
        {
            try
            {
                // Runs until cancelled or until the connection drops. Errors end the task quietly,
                // and the client is always released in finally.
                await rtsp.ReceiveAsync(cancellationToken);
            }
            catch
            {
            }
            finally
            {
                DisposeClient(rtsp);
            }
        }
    }
}
