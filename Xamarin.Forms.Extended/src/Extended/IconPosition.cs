namespace Xamarin.Forms.Extended
{
    public enum IconPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
