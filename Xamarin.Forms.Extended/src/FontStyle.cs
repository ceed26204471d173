namespace Xamarin.Forms
{
    /// <summary>
    /// Italic is the only style other than Normal.
    /// </summary>
    public enum FontStyle
    {
        Normal,
        Italic
    }
}
