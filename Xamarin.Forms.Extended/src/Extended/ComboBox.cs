namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A drop-down Selector showing the selected item and opening the list when tapped.
    /// </summary>
    public class ComboBox : Selector
    {
    }
}
