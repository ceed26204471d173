using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace App.Converters
{
    /// <summary>
    /// Shows a property value in an editor's text box: a binding or resource reference as its
    /// markup form ({MultiBinding} as the binding dialog shows it), any other value as it is.
    /// Text that still shows the node's binding is not written back.
    /// </summary>
    public sealed class BindingValueConverter : IValueConverter
    {
        private readonly FrameworkElement _editor;

        public BindingValueConverter(FrameworkElement editor)
        {
            _editor = editor;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MultiBinding)
                return "{MultiBinding}";
            if (value is System.Windows.Data.Binding b)
            {
                if (!string.IsNullOrEmpty(b.ElementName))
                    return "{Binding ElementName=" + b.ElementName + ", Path=" + b.Path?.Path + "}";
                return "{Binding " + b.Path?.Path + "}";
            }
            if (value is StaticResourceExtension r)
                return "{StaticResource " + r.ResourceKey + "}";
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var node = _editor?.DataContext as PropertyNode;
            var current = node?.ValueItem?.Component;
            if (current is MarkupExtension && Equals(value, Convert(current, targetType, parameter, culture)))
                return System.Windows.Data.Binding.DoNothing;
            return value;
        }
    }
}
