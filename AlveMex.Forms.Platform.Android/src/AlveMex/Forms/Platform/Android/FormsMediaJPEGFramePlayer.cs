/*
 * Shows a stream of JPEG frames by decoding each one into a Bitmap and drawing it on the surface's
 * canvas, with no MediaCodec. OnFrameReceived takes the size from every JPEG frame and, while
 * playing, queues a copy of its bytes. RenderLoop waits for _preparedTcs, which completes after
 * Prepared is raised on the main thread, then keeps only the newest queued frame, decodes it and
 * draws it at the top-left corner. Release unsubscribes, cancels the loop, completes the pending
 * wait with false and disposes the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.Forms.Platform.Android {
    public class FormsMediaJPEGFramePlayer : IMediaPlayer {
        private CancellationTokenSource _cts;
        private BlockingCollection<byte[]> _frames;
        private MediaFrameSource _mediaFrameSource;
        /// <summary>
        /// Completed with true after Prepared handlers run, or with false by Release; RenderLoop
        /// draws nothing until it completes.
        /// </summary>
        private TaskCompletionSource<bool> _preparedTcs;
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
        /// Disposing is the same as Release.
        /// </summary>
        public void Dispose() {
            Release();
        }

        private void OnFrameReceived(object sender, VideoFrame e) {
            try {
                // Frames that are not JpegFrame are ignored.
                if (e is JpegFrame frame) {
                    // The size is taken from every frame even while paused, so Prepared can fire
                    // before Start.
                    UpdateVideoSize(frame.Width, frame.Height);

                    if (!IsPlaying) {
                        return;
                    }

                    var bytes = new byte[frame.FrameSegment.Count];
                    Buffer.BlockCopy(frame.FrameSegment.Array, frame.FrameSegment.Offset, bytes, 0, frame.FrameSegment.Count);
                    // Added without a token; after Release disposes the queue this throws and the
                    // catch swallows it.
                    _frames.Add(bytes);
                }
            } catch {
                //Even when it's canceled the exception occurs, it doesn't toast anything
            }
        }

        public void OpenVideo(ISurfaceHolder surfaceHolder, IMediaSource arg) {
            _frames = new BlockingCollection<byte[]>();
            _cts = new CancellationTokenSource();
            _prepared = false;
            _preparedTcs = new TaskCompletionSource<bool>();

            // Any source other than MediaFrameSource throws InvalidCastException here.
            _mediaFrameSource = (MediaFrameSource) arg;
            _mediaFrameSource.FrameReceived += OnFrameReceived;
            _mediaFrameSource.Play();

            _ = Task.Run(() => RenderLoop(surfaceHolder, _cts.Token));
        }

        /// <summary>
        /// Being async void, nothing observes this method; every failure is handled by its own
        /// catch.
        /// </summary>
        private async void RenderLoop(ISurfaceHolder surfaceHolder, CancellationToken cancellationToken) {
            try {
                await _preparedTcs.Task;

                var paint = new Paint();
                while (!cancellationToken.IsCancellationRequested) {
                    // Remove all frames if we have draw jams
                    while (_frames.Count > 1) {
                        _frames.Take(cancellationToken);
                    }

                    var bytes = _frames.Take(cancellationToken);
                    Bitmap bitmap = null;
                    try {
                        // A decode failure or a null result just skips this frame.
                        bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                    } catch {
                        bitmap = null;
                    }

                    if (bitmap != null) {
                        // A null canvas means the surface could not be locked; the frame is then
                        // skipped but the bitmap is still freed.
                        var c = surfaceHolder.LockCanvas();
                        if (c != null) {
                            // Drawn unscaled at the canvas origin.
                            c.DrawBitmap(bitmap, 0f, 0f, paint);
                            surfaceHolder.UnlockCanvasAndPost(c);
                        }

                        bitmap.Recycle();
                        bitmap.Dispose();
                    }
                }
            } catch {
                // Errors are reported only if the loop was not cancelled by Release.
                if (!cancellationToken.IsCancellationRequested) {
                    Device.BeginInvokeOnMainThread(() => ErrorReceived?.Invoke(this, MediaError.Unknown));
                }
            }
        }

        public void Pause() {
            if (IsPlaying) {
                IsPlaying = false;
            }
        }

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

            if (_preparedTcs != null) {
                // A loop still waiting to start is released; its next Take then throws on the
                // cancelled token and it exits quietly.
                _preparedTcs.TrySetResult(false);
                _preparedTcs = null;
            }

            if (_frames != null) {
                try {
                    _frames.Dispose();
                } catch {
                }

                _frames = null;
            }
        }

        public void SeekTo(int msec) {
        }

        public void Start() {
            if (!IsPlaying) {
                IsPlaying = true;
            }
        }

        public void Stop() {
            IsPlaying = false;
            Release();
        }

        void UpdateVideoSize(int width, int height) {
            var newVideoWidth = width;
            var newVideoHeight = height;
            if (VideoHeight != newVideoHeight || VideoWidth != newVideoWidth) {
                VideoHeight = newVideoHeight;
                VideoWidth = newVideoWidth;

                if (_prepared) {
                    // Raised on the main thread because this runs on whatever thread raised
                    // FrameReceived.
                    Device.BeginInvokeOnMainThread(() => VideoSizeChanged?.Invoke(this, new MediaPlayer.VideoSizeChangedEventArgs(VideoWidth, VideoHeight)));
                }
            }

            if (!_prepared) {
                _prepared = true;
                // The current task source is captured so the posted callback completes it even if
                // Release clears the field first; completing it after Release's false result has
                // no effect.
                var preparedTcs = _preparedTcs;

                Device.BeginInvokeOnMainThread(() => {
                    Prepared?.Invoke(this, EventArgs.Empty);
                    preparedTcs?.TrySetResult(true);
                });
            }
        }
    }
}
