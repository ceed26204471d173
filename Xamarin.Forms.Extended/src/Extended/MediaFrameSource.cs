using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Play does nothing by default. Subclasses raise FrameReceived through OnFrameReceived, and
    /// only video frames are carried.
    /// </summary>
    public abstract class MediaFrameSource : IMediaSource
    {
        public event EventHandler<VideoFrame> FrameReceived;
        public VideoCodec VideoCodec { get; set; }

        public MediaFrameSource() { }

        public virtual void Play() { }

        protected virtual void OnFrameReceived(VideoFrame e)
        {
            FrameReceived?.Invoke(this, e);
        }
    }
}
