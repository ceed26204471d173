/*
 * A PropertyBinding2 for the given bindable property that passes true as its second
 * base-constructor argument.
 */
using Xamarin.Forms;

internal sealed class ReadOnlyPropertyBinding : PropertyBinding2
{
    public ReadOnlyPropertyBinding(BindableProperty bindableProperty)
        : base(bindableProperty, true)
    {
    }
}
