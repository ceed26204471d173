/*
 * Adapts Android's MediaPlayer to IMediaPlayer for URI sources. OpenVideo sets the data source,
 * display surface, audio attributes and error and buffering listeners, then starts asynchronous
 * preparation; the interface events are forwarded to the base MediaPlayer events.
 */
using System;

using Android.Content;
using Android.Media;
using Android.Runtime;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.Forms.Platform.Android {
    public class FormsMediaPlayer : MediaPlayer, MediaPlayer.IOnErrorListener, MediaPlayer.IOnBufferingUpdateListener, IMediaPlayer {
        private AudioAttributes _audioAttributes;
        private Context _context;
        public bool IsMuted { get; set; }

        public event EventHandler<MediaError> ErrorReceived;

        public FormsMediaPlayer(Context context) {
            _context = context;
            // Audio is marked as media usage with movie content, applied to each opened video.
            _audioAttributes = new AudioAttributes.Builder().SetUsage(AudioUsageKind.Media).SetContentType(AudioContentType.Movie).Build();
        }

        public void OpenVideo(ISurfaceHolder surfaceHolder, IMediaSource arg) {
            // The source must be a MediaUriSource; other sources throw InvalidCastException.
            var uri = ((MediaUriSource) arg).Uri;

            // IsMuted is read only here, so changing it after opening has no effect.
            if (IsMuted) {
                SetVolume(0.0f, 0.0f);
            }

            SetOnErrorListener(this);
            SetOnBufferingUpdateListener(this);
            BufferPercentage = 0;

            SetDataSource(_context, global::Android.Net.Uri.Parse(uri), null);
            SetDisplay(surfaceHolder);
            SetAudioAttributes(_audioAttributes);
            SetScreenOnWhilePlaying(true);
            // Returns at once; the base Prepared event fires when the media is ready.
            PrepareAsync();
        }

        public bool OnError(MediaPlayer mp, MediaError what, int extra) {
            ErrorReceived?.Invoke(this, what);
            // Returning true marks the error handled, so MediaPlayer does not go on to call its
            // completion listener.
            return true;
        }

        public void OnBufferingUpdate(MediaPlayer mp, int percent) {
            BufferPercentage = percent;
        }

        public int BufferPercentage { get; private set; }

        public bool CanPause() {
            return true;
        }

        public bool CanSeekBackward() {
            return true;
        }

        public bool CanSeekForward() {
            return true;
        }

        /// <summary>
        /// Explicit implementations route the interface events to the matching base MediaPlayer
        /// events.
        /// </summary>
        event EventHandler<MediaPlayer.VideoSizeChangedEventArgs> IMediaPlayer.VideoSizeChanged {
            add => base.VideoSizeChanged += value;

            remove => base.VideoSizeChanged -= value;
        }

        event EventHandler IMediaPlayer.Completion {
            add => base.Completion += value;

            remove => base.Completion -= value;
        }

        event EventHandler IMediaPlayer.Prepared {
            add => base.Prepared += value;

            remove => base.Prepared -= value;
        }
    }
}
