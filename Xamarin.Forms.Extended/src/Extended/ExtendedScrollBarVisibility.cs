namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Disabled is a separate value from Hidden.
    /// </summary>
    public enum ExtendedScrollBarVisibility
    {
        Hidden,
        Visible,
        Disabled,
        Default
    }
}
