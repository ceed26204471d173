/*
 * Wraps a ContentView, or a new one when none is given, and passes a to the name Padding with a
 * handler for Layout.PaddingProperty.
 */
using Xamarin.Forms;

internal class PaddingBehavior : BehaviorBase
{
    public PaddingBehavior() : this(new ContentView())
    {
    }

    public PaddingBehavior(Xamarin.Forms.ContentView contentView) : base(contentView)
    {
        this.a("Padding", new BindablePropertyHandler(Xamarin.Forms.Layout.PaddingProperty));
    }

    public ContentView GetContentView()
    {
        return (ContentView)((ElementHost)this).a();
    }
}
