/*
 * Binding whose value is a device and page pair built from a variable, or null when there is no
 * variable.
 */
using AlveMex.App.Views;
using Xamarin.Forms;

internal sealed class PageBindingConverter : PropertyBinding2
{
    public PageBindingConverter(BindableProperty property) : base(property, false)
    {
    }

    public override object CreateValue(VariableBase wrapper)
    {
        if (wrapper == null)
            return null;
        else
            return new NameValuePair(wrapper.Device(), wrapper.Page());
    }

}
