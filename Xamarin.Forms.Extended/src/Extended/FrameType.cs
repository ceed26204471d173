namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Subclasses fix this value: VideoFrame returns Video and AudioFrame returns Audio.
    /// </summary>
    public enum FrameType
    {
        Video,
        Audio
    }
}
