/*
 * Plays a live H.264 stream like the callback-based player but drives MediaCodec synchronously
 * from one loop, using the codec's input-buffer array. OpenVideo configures and starts the decoder
 * without a callback, subscribes to the source and starts ReadFrames on a pool thread. For each
 * queued frame, ReadFrames waits briefly for an input buffer, submits the frame, then drains every
 * ready output buffer to the surface and handles buffer and format change codes. Size changes are
 * posted to the main thread, where UpdateVideoSize raises Prepared on the first one. Release
 * cancels the loop and frees the queue and decoder.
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
    public class FormsMediaFramePlayerKitKat : IMediaPlayer {
        private CancellationTokenSource _cts;
        private MediaCodec _decoder;
        /// <summary>
        /// Pending frame payloads, filled by OnFrameReceived and consumed and trimmed to three by
        /// ReadFrames.
        /// </summary>
        private BlockingCollection<byte[]> _frames;
        private MediaFrameSource _mediaFrameSource;
        /// <summary>
        /// False until UpdateVideoSize first runs; before that, frames are queued even when not
        /// playing so the decoder can report its format.
        /// </summary>
        private bool _prepared;
        public int AudioSessionId { get; set; }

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

        /// <summary>
        /// Does nothing; resources are freed only by Release or Stop.
        /// </summary>
        public void Dispose() {
        }

        private void OnFrameReceived(object sender, VideoFrame frame) {
            // Frames are discarded only when paused after preparation.
            if (!IsPlaying && _prepared) {
                return;
            }

            try {
                byte[] bytes;

                // SPS, PPS and frame data are joined in that order, as in the callback-based
                // player.
                if (frame is H264IFrame iframe) {
                    bytes = new byte[iframe.SpsSegment.Count + iframe.PpsSegment.Count + iframe.FrameSegment.Count];

                    Buffer.BlockCopy(iframe.SpsSegment.Array, iframe.SpsSegment.Offset, bytes, 0, iframe.SpsSegment.Count);
                    Buffer.BlockCopy(iframe.PpsSegment.Array, iframe.PpsSegment.Offset, bytes, iframe.SpsSegment.Count, iframe.PpsSegment.Count);
                    Buffer.BlockCopy(iframe.FrameSegment.Array, iframe.FrameSegment.Offset, bytes, iframe.SpsSegment.Count + iframe.PpsSegment.Count, iframe.FrameSegment.Count);
                } else {
                    bytes = new byte[frame.FrameSegment.Count];
                    Buffer.BlockCopy(frame.FrameSegment.Array, frame.FrameSegment.Offset, bytes, 0, frame.FrameSegment.Count);
                }

                // Add throws after cancellation or disposal; the catch swallows it.
                _frames.Add(bytes, _cts.Token);
            } catch {
                //Even when it's canceled the exception occurs, it doesn't toast anything
            }
        }

        private void ReadFrames(CancellationToken cancellationToken) {
            try {
                // One BufferInfo is reused for every output dequeue.
                var bufferInfo = new MediaCodec.BufferInfo();

                // The input buffer array is fetched once and indexed by the dequeued index; the
                // output buffers are never read because output is rendered by index.
                var inputBuffers = _decoder.GetInputBuffers();
                _decoder.GetOutputBuffers();

                while (!cancellationToken.IsCancellationRequested) {
                    // The frame is taken first; if no input buffer frees up within 1000
                    // microseconds the index is negative and this frame is dropped.
                    var bytes = _frames.Take(cancellationToken);

                    var inIndex = _decoder.DequeueInputBuffer(1000);
                    if (inIndex >= 0) {
                        var buffer = inputBuffers[inIndex];
                        buffer.Clear();
                        buffer.Put(bytes);
                        // Submitted at offset 0 with presentation time 0 and no flags.
                        _decoder.QueueInputBuffer(inIndex, 0, bytes.Length, 0, 0);
                    }

                    var loop = true;
                    // Drains all output that is ready without waiting; any other negative code,
                    // such as the try-again code, ends the drain.
                    while (loop) {
                        var outIndex = _decoder.DequeueOutputBuffer(bufferInfo, 0);
                        switch (outIndex) {
                            case >= 0: {
                                // True renders the buffer to the surface while releasing it.
                                _decoder.ReleaseOutputBuffer(outIndex, true);
                                break;
                            }
                            case (int) MediaCodecInfoState.OutputBuffersChanged: {
                                // Refetches the output buffer array after the codec reports it
                                // changed.
                                _decoder.GetOutputBuffers();
                                break;
                            }
                            case (int) MediaCodecInfoState.OutputFormatChanged: {
                                var mediaFormat = _decoder.OutputFormat;
                                var width = mediaFormat.GetInteger("width");
                                var height = mediaFormat.GetInteger("height");
                                // The size is read here but applied on the main thread, so
                                // Prepared and VideoSizeChanged are raised there.
                                Device.BeginInvokeOnMainThread(() => UpdateVideoSize(width, height));
                                break;
                            }
                            default:
                                loop = false;
                                break;
                        }
                    }

                    // Remove all frames if we have draw jams
                    while (_frames.Count > 3) {
                        _frames.Take(cancellationToken);
                    }
                }
            } catch {
                // Errors are reported only while running; exceptions caused by cancellation or
                // disposal in Release are ignored.
                if (!cancellationToken.IsCancellationRequested) {
                    Device.BeginInvokeOnMainThread(() => ErrorReceived?.Invoke(this, MediaError.Unknown));
                }
            }
        }

        public void OpenVideo(ISurfaceHolder surfaceHolder, IMediaSource arg) {
            _frames = new BlockingCollection<byte[]>();
            _cts = new CancellationTokenSource();
            _prepared = false;

            var mediaFormat = MediaFormat.CreateVideoFormat("video/avc", 100, 100);
            _decoder = MediaCodec.CreateDecoderByType("video/avc");
            // No callback is set, so the codec works in synchronous mode and ReadFrames must
            // dequeue buffers itself.
            _decoder.Configure(mediaFormat, surfaceHolder.Surface, null, 0);
            _decoder.Start();

            // Any source other than MediaFrameSource throws InvalidCastException here.
            _mediaFrameSource = (MediaFrameSource) arg;
            _mediaFrameSource.FrameReceived += OnFrameReceived;
            _mediaFrameSource.Play();

            _ = Task.Run(() => ReadFrames(_cts.Token));
        }

        public void Pause() {
            if (IsPlaying) {
                IsPlaying = false;
            }
        }

        /// <summary>
        /// Unsubscribes, cancels the loop's token, then disposes the queue and decoder, ignoring
        /// failures; nulled fields make a repeat call do nothing.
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

            if (_decoder != null) {
                try {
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
        /// Releases everything; OpenVideo is needed again to resume.
        /// </summary>
        public void Stop() {
            IsPlaying = false;
            Release();
        }

        /// <summary>
        /// Runs on the main thread here; the first call raises Prepared instead of
        /// VideoSizeChanged.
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
