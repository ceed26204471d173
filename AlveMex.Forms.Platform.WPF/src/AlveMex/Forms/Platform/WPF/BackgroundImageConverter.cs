/*
 * Binding converter that turns a Xamarin.Forms FileImageSource or a plain string into an absolute
 * file Uri under the Resources folder of FileImageSourceExtensions.ProjectPath. It returns null
 * when the input is neither type or the resulting file does not exist. Converting back is not
 * supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Xamarin.Forms;
using IValueConverter = System.Windows.Data.IValueConverter;

namespace AlveMex.Forms.Platform.WPF
{
    public class BackgroundImageConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            string? file = null;

            if (value is FileImageSource imageSource)
            {
                file = imageSource.File;
            }
            else if (value is string path)
            {
                file = path;
            }

            if (file is not null)
            {
                // For example, a file of "bg.png" becomes ProjectPath\Resources\bg.png. If file is
                // already a rooted path, Path.Combine returns it as is.
                string absoluteFile = Path.Combine(FileImageSourceExtensions.ProjectPath, "Resources", file);

                if (File.Exists(absoluteFile))
                {
                    return new Uri(absoluteFile, UriKind.Absolute);
                }
            }

            return null;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
