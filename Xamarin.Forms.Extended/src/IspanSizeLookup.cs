namespace Xamarin.Forms
{
    /// <summary>
    /// The span can be looked up either by position or by the item itself.
    /// </summary>
    public interface ISpanSizeLookup
    {
        int GetColumnSpan(int position);

        int GetColumnSpanFromItem(object item);
    }
}
