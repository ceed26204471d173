namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// What a MediaElement plays: a MediaUriSource or a MediaFrameSource.
    /// </summary>
    public interface IMediaSource
    {
    }
}
