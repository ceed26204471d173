/*
 * Wraps an ExtendedScrollView and registers converters for its vertical and horizontal scroll bar
 * visibility under those names.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class ScrollablePage : LayoutWrapper
{
    public ScrollablePage() : base(new ExtendedScrollView())
    {
        this.a("VerticalScrollBarVisibility", new ScrollBarVisibilityConverter(ExtendedScrollView.VerticalScrollBarVisibilityProperty));        
        this.a("HorizontalScrollBarVisibility", new ScrollBarVisibilityConverter(ExtendedScrollView.HorizontalScrollBarVisibilityProperty));
    }

    public ExtendedScrollView GetScrollView()
    {
        return (ExtendedScrollView)base.a();
    }
}
