namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Orientation choices for a slider.
    /// </summary>
    public enum SliderOrientation
    {
        Vertical,
        Horizontal
    }
}
