/*
 * One-way binding conversion that turns a MediaTransportState into its enum name; ConvertBack
 * always throws InvalidOperationException.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class MediaTransportStateConverter : PropertyBinding2
{
    public MediaTransportStateConverter(Xamarin.Forms.BindableProperty property) : base(property, true)
    {
    }

    protected override object Convert(object value)
    {
        // Unboxing throws if value is null or any other boxed type.
        return ((MediaTransportState)value).ToString();
    }

    protected override object ConvertBack(object value)
    {
        throw new InvalidOperationException();
    }
}
