/*
 * Adds a bindable string Uri to a font icon image source, so bindings can set it alongside the
 * inherited icon settings.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    internal class PlaceholderImageSource : FontIconSource
    {
        /// <summary>
        /// No default value is given, so Uri reads null until it is set.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(PlaceholderImageSource));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
