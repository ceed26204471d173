namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// MediaElement starts as Stopped, the first value, because the backing field defaults to it.
    /// </summary>
    public enum MediaTransportState
    {
        Stopped,
        Playing,
        Paused,
        Buffering
    }
}
