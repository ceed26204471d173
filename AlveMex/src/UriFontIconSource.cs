/*
 * Extends FontIconSource with a bindable string Uri. Its value is kept in the BindableProperty
 * store under UriProperty rather than in a field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class UriFontIconSource : Xamarin.Forms.Extended.FontIconSource
{
	public static readonly Xamarin.Forms.BindableProperty UriProperty =
		   Xamarin.Forms.BindableProperty.Create(nameof(Uri), typeof(string), typeof(UriFontIconSource));

	public string Uri
	{
		get { return (string)GetValue(UriProperty); }
		set { SetValue(UriProperty, value); }
	}
}
