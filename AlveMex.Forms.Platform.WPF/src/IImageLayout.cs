using System;
using System.Windows;
using Xamarin.Forms.Extended;

/// <summary>
/// The player a MediaElementRenderer shows: a URI media player or a frame image for camera streams.
/// </summary>
internal interface IImageLayout
{
    event EventHandler<string> ErrorOccurred;

    bool IsMuted { get; set; }
    int NaturalVideoHeight { get; }
    int NaturalVideoWidth { get; }
    System.Windows.Media.Stretch Stretch { get; set; }
    HorizontalAlignment HorizontalAlignment { get; set; }
    VerticalAlignment VerticalAlignment { get; set; }

    void Play();
    void Pause();
    void Stop();
    void Close();
}

/// <summary>
/// What the renderer asks of the player on behalf of the element.
/// </summary>
internal static class ImageLayoutExtensions
{
    public static void ElementPlay(this IImageLayout layout) => layout.Play();

    public static void ElementPause(this IImageLayout layout) => layout.Pause();

    /// <summary>
    /// Frame sources open in the frame image; URI sources play in the media player.
    /// </summary>
    public static void ElementSetSource(this IImageLayout layout, IMediaSource source)
    {
        if (layout is VideoFrameImage frameImage)
            frameImage.Open(source);
        else if (layout is MediaPlayerElement player)
            player.PlaySource(source);
    }

    public static void ElementSetAspect(this IImageLayout layout, System.Windows.Media.Stretch stretch) => layout.Stretch = stretch;

    public static void ElementSetHorizontalAlignment(this IImageLayout layout, HorizontalAlignment alignment) => layout.HorizontalAlignment = alignment;

    public static void ElementSetVerticalAlignment(this IImageLayout layout, VerticalAlignment alignment) => layout.VerticalAlignment = alignment;

    /// <summary>
    /// Only the media player replays; a frame stream has no end.
    /// </summary>
    public static void ElementSetIsLooping(this IImageLayout layout, bool isLooping)
    {
        if (layout is MediaPlayerElement player)
            player.SetAutoReplay(isLooping);
    }

    public static void ElementSetIsMuted(this IImageLayout layout, bool isMuted) => layout.IsMuted = isMuted;
}
