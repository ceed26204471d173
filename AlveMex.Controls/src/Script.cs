using System;
using System.ComponentModel;
using System.Globalization;

namespace AlveMex.Controls
{
    /// <summary>
    /// Wraps the text of a script so the property grid offers the script editor for it. In page
    /// files it stands as a plain string attribute.
    /// </summary>
    [TypeConverter(typeof(ScriptConverter))]
    public class Script
    {
        public Script(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// Reads and writes a Script as its text.
    /// </summary>
    public class ScriptConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => value is string text ? new Script(text) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => destinationType == typeof(string) && value is Script script ? script.Text : base.ConvertTo(context, culture, value, destinationType);
    }
}
