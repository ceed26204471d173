/*
 * Plays a live H.264 stream by feeding frames from a MediaFrameSource into a MediaCodec decoder in
 * asynchronous mode that renders onto the given surface. OpenVideo creates two blocking queues,
 * sets this object as the codec callback, starts the decoder, subscribes to FrameReceived and
 * launches the ReadFrames loop on a pool thread. OnFrameReceived copies each frame into its own
 * array and queues it, while OnInputBufferAvailable queues free input-buffer indices; ReadFrames
 * pairs one index with one frame and submits it. Decoded buffers go straight to the surface, and
 * the first output format report raises Prepared. Release tears everything down, and Stop calls
 * it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;
using Android.Media;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.Forms.Platform.Android {
    public class FormsMediaFramePlayer : MediaCodec.Callback, IMediaPlayer {
        private CancellationTokenSource _cts;
        private MediaCodec _decoder;
        /// <summary>
        /// Pending frame payloads, filled by OnFrameReceived and drained by ReadFrames, which trims
        /// it to at most three after each submitted frame.
        /// </summary>
        private BlockingCollection<byte[]> _frames;
        /// <summary>
        /// Input-buffer indices the codec has offered; ReadFrames blocks on this so a frame is only
        /// taken once a buffer is free to hold it.
        /// </summary>
        private BlockingCollection<int> _freeInputBuffers;
        private MediaFrameSource _mediaFrameSource;
        /// <summary>
        /// Stays false until the first UpdateVideoSize call; until then incoming frames are queued
        /// even when not playing, so the decoder can report its output format.
        /// </summary>
        private bool _prepared;
        public int AudioSessionId { get; set; }

        /// <summary>
        /// Fixed values: this player tracks no buffering, position or duration, and SeekTo does
        /// nothing.
        /// </summary>
        public int BufferPercentage => 0;
        public int CurrentPosition => 1;

        public int Duration => -1;

        public bool IsMuted { get; set; }

        public bool IsPlaying { get; private set; }

        public bool Looping { get; set; }

        public int VideoWidth { get; private set; }

        public int VideoHeight { get; private set; }

        public event EventHandler Completion;

        public event EventHandler<MediaError> ErrorReceived;

        public event EventHandler Prepared;

        public event EventHandler<MediaPlayer.VideoSizeChangedEventArgs> VideoSizeChanged;

        public bool CanPause() {
            return true;
        }

        public bool CanSeekBackward() {
            return false;
        }

        public bool CanSeekForward() {
            return false;
        }

        private void OnFrameReceived(object sender, VideoFrame frame) {
            // Frames are dropped only when paused after preparation; before Prepared they flow
            // regardless of IsPlaying.
            if (!IsPlaying && _prepared) {
                return;
            }

            try {
                byte[] bytes;

                // SPS, PPS and frame data are joined in that order into one buffer; e.g. SPS 10,
                // PPS 4 and frame 1000 bytes give a 1014-byte array with PPS at offset 10 and
                // frame data at offset 14.
                if (frame is H264IFrame iframe) {
                    bytes = new byte[iframe.SpsSegment.Count + iframe.PpsSegment.Count + iframe.FrameSegment.Count];

                    Buffer.BlockCopy(iframe.SpsSegment.Array, iframe.SpsSegment.Offset, bytes, 0, iframe.SpsSegment.Count);
                    Buffer.BlockCopy(iframe.PpsSegment.Array, iframe.PpsSegment.Offset, bytes, iframe.SpsSegment.Count, iframe.PpsSegment.Count);
                    Buffer.BlockCopy(iframe.FrameSegment.Array, iframe.FrameSegment.Offset, bytes, iframe.SpsSegment.Count + iframe.PpsSegment.Count, iframe.FrameSegment.Count);
                } else {
                    bytes = new byte[frame.FrameSegment.Count];
                    Buffer.BlockCopy(frame.FrameSegment.Array, frame.FrameSegment.Offset, bytes, 0, frame.FrameSegment.Count);
                }

                // Add throws once the token is cancelled or the queue disposed by Release; the
                // catch below swallows that.
                _frames.Add(bytes, _cts.Token);
            } catch {
                //Even when it's canceled the exception occurs, it doesn't toast anything
            }
        }

        private void ReadFrames(CancellationToken cancellationToken) {
            try {
                while (!cancellationToken.IsCancellationRequested) {
                    // The index is taken before the frame, so a frame stays queued, and can still
                    // be trimmed, until the codec has room for it.
                    var index = _freeInputBuffers.Take(cancellationToken);
                    var bytes = _frames.Take(cancellationToken);

                    var inputBuffer = _decoder.GetInputBuffer(index);
                    inputBuffer.Put(bytes);
                    // Every frame is submitted at offset 0 with presentation time 0 and no flags.
                    _decoder.QueueInputBuffer(index, 0, bytes.Length, 0, 0);

                    // Remove all frames if we have draw jams
                    while (_frames.Count > 3) {
                        _frames.Take(cancellationToken);
                    }
                }
            } catch (Exception) when (!cancellationToken.IsCancellationRequested) {
                Device.BeginInvokeOnMainThread(() => ErrorReceived?.Invoke(this, MediaError.Unknown));
            } catch {
                //Even when it's canceled the exception occurs, it doesn't toast anything
            }
        }

        /// <summary>
        /// Only non-recoverable codec errors are forwarded, and they are raised on the callback's
        /// thread rather than posted to the main thread.
        /// </summary>
        public override void OnError(MediaCodec codec, MediaCodec.CodecException e) {
            if (!e.IsRecoverable) {
                ErrorReceived?.Invoke(this, MediaError.Unknown);
            }
        }

        public override void OnInputBufferAvailable(MediaCodec codec, int index) {
            try {
                _freeInputBuffers.Add(index);
            } catch {
                //Even when it's canceled the exception occurs, it doesn't toast anything
            }
        }

        public override void OnOutputBufferAvailable(MediaCodec codec, int index, MediaCodec.BufferInfo info) {
            try {
                // Passing true renders the decoded buffer to the configured surface as it is
                // released.
                _decoder.ReleaseOutputBuffer(index, true);
            } catch {
                //Even when it's canceled the exception occurs, it doesn't toast anything
            }
        }

        public override void OnOutputFormatChanged(MediaCodec codec, MediaFormat format) {
            try {
                // Width and height come from the decoder's current output format, not from the
                // format argument.
                var mediaFormat = _decoder.OutputFormat;
                var width = mediaFormat.GetInteger("width");
                var height = mediaFormat.GetInteger("height");
                UpdateVideoSize(width, height);
            } catch {
                //Even when it's canceled the exception occurs, it doesn't toast anything
            }
        }

        public void OpenVideo(ISurfaceHolder surfaceHolder, IMediaSource arg) {
            _frames = new BlockingCollection<byte[]>();
            _freeInputBuffers = new BlockingCollection<int>();
            _cts = new CancellationTokenSource();
            _prepared = false;

            // The real frame size is read later from the decoder's output format, not taken from
            // the width and height given here.
            var mediaFormat = MediaFormat.CreateVideoFormat("video/avc", 100, 100);
            _decoder = MediaCodec.CreateDecoderByType("video/avc");
            // The callback must be set before Configure for MediaCodec to run in asynchronous
            // mode.
            _decoder.SetCallback(this);
            _decoder.Configure(mediaFormat, surfaceHolder.Surface, null, 0);
            _decoder.Start();

            // The source must be a MediaFrameSource; any other IMediaSource throws
            // InvalidCastException here.
            _mediaFrameSource = (MediaFrameSource) arg;
            _mediaFrameSource.FrameReceived += OnFrameReceived;
            _mediaFrameSource.Play();

            // The task is not awaited; failures inside ReadFrames surface only through
            // ErrorReceived.
            _ = Task.Run(() => ReadFrames(_cts.Token));
        }

        /// <summary>
        /// Only clears the flag; the decoder and source keep running and OnFrameReceived discards
        /// frames.
        /// </summary>
        public void Pause() {
            if (IsPlaying) {
                IsPlaying = false;
            }
        }

        /// <summary>
        /// Unsubscribes first so no new frames arrive, then cancels to unblock ReadFrames' Take
        /// calls, then disposes the queues and decoder; each field is nulled, so a second call does
        /// nothing.
        /// </summary>
        public void Release() {
            if (_mediaFrameSource != null) {
                _mediaFrameSource.FrameReceived -= OnFrameReceived;
                _mediaFrameSource = null;
            }

            if (_cts != null) {
                try {
                    _cts.Cancel();
                    _cts.Dispose();
                } catch {
                }

                _cts = null;
            }

            if (_frames != null) {
                try {
                    _frames.Dispose();
                } catch {
                }

                _frames = null;
            }

            if (_freeInputBuffers != null) {
                try {
                    _freeInputBuffers.Dispose();
                } catch {
                }

                _freeInputBuffers = null;
            }

            if (_decoder != null) {
                try {
                    // A failed Stop is ignored so Release and Dispose are still attempted.
                    try {
                        _decoder.Stop();
                    } catch {
                    }

                    _decoder.Release();
                    _decoder.Dispose();
                } catch {
                }

                _decoder = null;
            }
        }

        public void SeekTo(int msec) {
        }

        public void Start() {
            if (!IsPlaying) {
                IsPlaying = true;
            }
        }

        /// <summary>
        /// Releases the decoder and source, so OpenVideo must be called again before playing.
        /// </summary>
        public void Stop() {
            IsPlaying = false;
            Release();
        }

        /// <summary>
        /// The first call stores the size and raises Prepared but not VideoSizeChanged; e.g.
        /// 1280x720 first raises Prepared, then a later 1920x1080 raises VideoSizeChanged.
        /// </summary>
        void UpdateVideoSize(int width, int height) {
            var newVideoWidth = width;
            var newVideoHeight = height;
            if (VideoHeight != newVideoHeight || VideoWidth != newVideoWidth) {
                VideoHeight = newVideoHeight;
                VideoWidth = newVideoWidth;
                if (_prepared) {
                    VideoSizeChanged?.Invoke(this, new MediaPlayer.VideoSizeChangedEventArgs(VideoWidth, VideoHeight));
                }
            }

            if (!_prepared) {
                _prepared = true;
                Prepared?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
