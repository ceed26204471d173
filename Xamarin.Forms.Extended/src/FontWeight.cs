namespace Xamarin.Forms
{
    /// <summary>
    /// Ordered from lightest to heaviest, so comparing the numeric values ranks weights.
    /// </summary>
    public enum FontWeight
    {
        Thin,
        Ultralight,
        Light,
        Regular,
        Medium,
        Semibold,
        Bold,
        Heavy,
        Black
    }
}
