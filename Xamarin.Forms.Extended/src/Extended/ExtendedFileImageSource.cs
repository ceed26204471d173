using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// An image read from a file: from the app package when IsAsset is set, otherwise from Path on
    /// disk. FileName is the name the project gave it. (FileImageSource is sealed, so this derives
    /// from ImageSource.)
    /// </summary>
    public class ExtendedFileImageSource : ImageSource
    {
        public static readonly BindableProperty FileNameProperty = BindableProperty.Create(nameof(FileName), typeof(string), typeof(ExtendedFileImageSource), null, propertyChanged: OnSourceChanged);
        public static readonly BindableProperty PathProperty = BindableProperty.Create(nameof(Path), typeof(string), typeof(ExtendedFileImageSource), null, propertyChanged: OnSourceChanged);
        public static readonly BindableProperty IsAssetProperty = BindableProperty.Create(nameof(IsAsset), typeof(bool), typeof(ExtendedFileImageSource), false, propertyChanged: OnSourceChanged);

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        public bool IsAsset
        {
            get { return (bool)GetValue(IsAssetProperty); }
            set { SetValue(IsAssetProperty, value); }
        }

        public override bool IsEmpty => string.IsNullOrEmpty(Path);

        /// <summary>
        /// The file as a URI: absolute for a path on disk, relative to the app for an asset.
        /// </summary>
        public Uri ToUri()
        {
            return IsEmpty ? null : new Uri(Path, IsAsset ? UriKind.Relative : UriKind.RelativeOrAbsolute);
        }

        static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ExtendedFileImageSource)bindable).OnSourceChanged();
        }
    }
}
