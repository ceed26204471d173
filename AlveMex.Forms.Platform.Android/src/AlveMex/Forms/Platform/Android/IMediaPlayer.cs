/*
 * Declares the contract for an Android video player that draws onto a surface holder and reports
 * video size changes, completion, preparation and errors through events. It also defines the
 * MediaState values that name each stage of a player's lifecycle.
 */
using System;
using Android.Media;
using Android.Views;
using Xamarin.Forms.Extended;

namespace AlveMex.Forms.Platform.Android
{
    public interface IMediaPlayer : IDisposable
    {
        event EventHandler<MediaPlayer.VideoSizeChangedEventArgs> VideoSizeChanged;
        event EventHandler Completion;
        event EventHandler Prepared;
        event EventHandler<MediaError> ErrorReceived;
        /// <summary>
        /// Takes both the surface holder to draw into and the media source to play.
        /// </summary>
        void OpenVideo(ISurfaceHolder mSurfaceHolder, IMediaSource arg);
        bool Looping { get; set; }
        bool IsMuted { get; set; }
        
        bool CanPause();
        bool CanSeekBackward();
        bool CanSeekForward();
        void Pause();
        void Release();
        void Stop();
        void SeekTo(int msec);
        void Start();

        // Get the audio session id
        int AudioSessionId { get; set; }
        int BufferPercentage { get; }
        int CurrentPosition { get; }
        int Duration { get; }
        bool IsPlaying { get; }
        int VideoWidth { get; }
        int VideoHeight { get; }
	}

    public enum MediaState
    {
        /// <summary>
        /// Error is the zero value, so a default MediaState reads as Error rather than Idle.
        /// </summary>
        Error = 0,
        Idle = 1,
        Preparing = 2,
        Prepared = 3,
        Playing = 4,
        Paused = 5,
        PlaybackCompleted = 6
    }
}
