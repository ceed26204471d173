namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// An ExtendedButton drawn flat: its background and text only, without the platform's raised
    /// button look.
    /// </summary>
    public class FlatButton : ExtendedButton
    {
    }
}
