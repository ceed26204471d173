/*
 * Extends the AppCompat navigation page renderer so that toolbar item icons can come from font
 * glyphs, extended file sources or native drawables, tinted with the bar text color. GetIcon
 * chooses a drawable for each kind of source, and UpdateMenuItemIcon applies it to the menu item.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Java.Lang;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using AView = Android.Views.View;

namespace AlveMex.Forms.Platform.Android
{
	public class CustomNavigationPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer
	{
		public CustomNavigationPageRenderer(Context context) : base(context)
		{
		}

		Drawable GetIcon(ImageSource imageSource)
		{
			// Font icons are rendered at 22 sp by FontImageManager, which caches the resulting
			// drawable for each source.
			if (imageSource is FontIconSource fontIconSource)
			{
				return FontImageManager.GetDrawable(fontIconSource, 22, Context);
			}
			else if (imageSource is ExtendedFileImageSource fileImageSource)
			{
				return ImageManager.GetDrawable(fileImageSource);
			}
			else if (imageSource is NativeImageSource nativeImageSource)
			{
				// A native source is used directly when its Source object is a Drawable. Otherwise
				// the result is null.
				return nativeImageSource.Source as Drawable;
			}
			// Any other source type gives null, which leaves the menu item's icon unchanged.
			return null;
		}

		protected override void UpdateMenuItemIcon(Context context, IMenuItem menuItem, ToolbarItem toolBarItem)
		{
			var drawable = GetIcon(toolBarItem.IconImageSource);
			// When no drawable is available, the menu item keeps whatever icon it had.
			if (drawable != null)
			{
				Xamarin.Forms.Color barTextColor = Element.BarTextColor;

				if (!barTextColor.IsDefault)
				{
					// SrcIn replaces the icon's visible pixels with the bar text color and keeps
					// its transparency. A default color leaves the icon untinted.
					drawable.SetColorFilter(barTextColor.ToAndroid(), FilterMode.SrcIn);
				}
				menuItem.SetIcon(drawable);
			}
		}

		void UpdateMenuItemAlt(Context context, IMenuItem menuItem, ToolbarItem toolBarItem)
		{
			Xamarin.Forms.Extended.FontIconSource info = (Xamarin.Forms.Extended.FontIconSource)toolBarItem.IconImageSource;
			global::Android.Graphics.Typeface fontFamily = info.ToTypeface();

			{
				var s = new SpannableString(info.Glyph);
				s.SetSpan(new CustomTypefaceSpan(fontFamily), 0, 1, SpanTypes.ExclusiveInclusive);
				s.SetSpan(new AbsoluteSizeSpan(22, true), 0, 1, SpanTypes.ExclusiveInclusive); // setting font size via "Device" doesnt work

				menuItem.SetTitle(s);
			}
		}
	}
}
