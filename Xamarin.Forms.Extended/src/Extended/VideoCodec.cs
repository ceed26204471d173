namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Tells the receiver which kind of video frames MediaFrameSource delivers.
    /// </summary>
    public enum VideoCodec
    {
        H264,
        MJPEG
    }
}
