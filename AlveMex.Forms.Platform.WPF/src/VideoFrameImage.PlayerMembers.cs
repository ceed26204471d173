using System;

/// <summary>
/// The rest of VideoFrameImage's player members.
/// </summary>
sealed partial class VideoFrameImage
{
    public event EventHandler<string> ErrorOccurred;

    /// <summary>
    /// Frames carry no sound, so muting changes nothing but this flag.
    /// </summary>
    public bool IsMuted { get; set; }

    public int NaturalVideoHeight => ImageHeight;

    public int NaturalVideoWidth => ImageWidth;

    /// <summary>
    /// Frames keep arriving and are dropped, as after Stop.
    /// </summary>
    public void Pause()
    {
        Stop();
    }
}
