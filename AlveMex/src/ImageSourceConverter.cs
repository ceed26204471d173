/*
 * Converts a string to an ImageSource through IconCodec, keeping one result per distinct string
 * for the converter's lifetime. It also remembers the last string so GetStoredValue can return it
 * instead of the image.
 */
using System.Collections.Generic;
using Xamarin.Forms;

internal sealed class ImageSourceConverter : PropertyBinding2
{
    private readonly Dictionary<string, ImageSource> _sourceCache = new Dictionary<string, ImageSource>();
    private string Source;

    public ImageSourceConverter(BindableProperty bindableProperty)
        : base(bindableProperty, true)
    {
    }

    protected override object GetStoredValue(object actual)
    {
        return this.Source;
    }

    protected override object ConvertToImageSource(object value)
    {
        string source = value as string;
        this.Source = source;

        if (!string.IsNullOrEmpty(source))
        {
            ImageSource imageSource;
            // The cache only grows, and each string is decoded once. Null, empty or non-string
            // input returns null.
            if (!this._sourceCache.TryGetValue(source, out imageSource))
            {
                imageSource = IconCodec.GetImageSource(source);
                this._sourceCache.Add(source, imageSource);
            }

            return imageSource;
        }

        return null;
    }
}
