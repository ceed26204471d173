namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Transport state and source are read-only here. Callers change them only through the element
    /// itself.
    /// </summary>
    public interface IMediaElement
    {
        MediaTransportState TransportState { get; }
        IMediaSource Source { get; }
        void Play();
        void Pause();
        void Refresh();
        void Stop();
        void StopImmediately();
    }
}
