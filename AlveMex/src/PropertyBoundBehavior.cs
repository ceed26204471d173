/*
 * Binds the given bindable property through PropertyBinding2, passing false.
 */
using Xamarin.Forms;

internal sealed class PropertyBoundBehavior : PropertyBinding2
{
    public PropertyBoundBehavior (BindableProperty column)
        : base (column, false)
    {
    }
}
