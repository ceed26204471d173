using System;
using System.ComponentModel;
using System.Globalization;

namespace AlveMex.Controls
{
    /// <summary>
    /// Wraps the markup of a WebBrowser so the property grid offers the HTML editor for it. In page
    /// files it stands as a plain string attribute.
    /// </summary>
    [TypeConverter(typeof(HtmlConverter))]
    public class Html
    {
        public Html(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// Reads and writes an Html as its text.
    /// </summary>
    public class HtmlConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => value is string text ? new Html(text) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => destinationType == typeof(string) && value is Html html ? html.Text : base.ConvertTo(context, culture, value, destinationType);
    }
}
