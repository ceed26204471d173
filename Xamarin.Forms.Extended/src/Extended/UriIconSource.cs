using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// An icon loaded from Uri.
    /// </summary>
    public class UriIconSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(UriIconSource), null,
            propertyChanged: (bindable, oldValue, newValue) => ((UriIconSource)bindable).OnSourceChanged());

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
