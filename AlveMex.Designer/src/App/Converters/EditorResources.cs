using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App.Converters
{
    /// <summary>
    /// Item templates and item styles of the picker combo boxes in the property editors: icon names
    /// as text, project images as a thumbnail with the file name.
    /// </summary>
    public static class EditorResources
    {
        public static DataTemplate GetIconItemTemplate()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding());
            return new DataTemplate { VisualTree = text };
        }

        public static Style GetIconItemContainerStyle() => ComboBoxItemStyle();

        public static Style ComboBoxItemStyle()
        {
            var style = new Style(typeof(ComboBoxItem));
            style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(2)));
            style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            return style;
        }

        /// <summary>An image file name of the project: the image (read from its bytes, so the file stays free) and the name.</summary>
        public static DataTemplate ByteImageDataTemplate()
        {
            var image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(FrameworkElement.HeightProperty, 24.0);
            image.SetValue(FrameworkElement.WidthProperty, 24.0);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0));
            image.SetBinding(Image.SourceProperty, new Binding { Converter = new ImageFileConverter() });
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            text.SetBinding(TextBlock.TextProperty, new Binding());
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(image);
            panel.AppendChild(text);
            return new DataTemplate { VisualTree = panel };
        }

        sealed class ImageFileConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is not string name || ImageItem.RootDirectory == null)
                    return null;
                var path = new ImageItem(name).FullPath;
                if (!File.Exists(path))
                    return null;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(File.ReadAllBytes(path));
                bitmap.EndInit();
                return bitmap;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
