/*
 * Extends the Forms search bar renderer to tint parts of the platform search view with the
 * element's CancelButtonColor. The tint is applied once, when a new element is attached.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Graphics;

namespace AlveMex.Forms.Platform.Android
{
	public class CustomSearchBarRenderer : SearchBarRenderer
	{
		public CustomSearchBarRenderer(global::Android.Content.Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.SearchBar> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				UpdateColorsForTheme();
			}
		}

		void UpdateColorsForTheme()
		{
			var color = Element.CancelButtonColor.ToAndroid();

			{
				// Looks the view id up by name at runtime. GetIdentifier returns 0 when the
				// platform has no such id, and in that case this step is skipped.
				var searchPlateId = Control.Resources.GetIdentifier("android:id/search_plate", null, null);
				if (searchPlateId != 0)
				{
					var searchPlate = FindViewById(searchPlateId);
					if (searchPlate != null)
					{
						searchPlate.Background.SetColorFilter(color, FilterMode.SrcIn);
					}
				}
			}

			{
				// Same lookup for the view with the search_mag_icon id. Its drawable gets the same
				// SrcIn tint as the plate.
				var clearButtonId = Control.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
				if (clearButtonId != 0)
				{
					var clearButton = FindViewById<global::Android.Widget.ImageView>(clearButtonId);
					if (clearButton != null)
					{
						clearButton.Drawable.SetColorFilter(color, FilterMode.SrcIn);
					}
				}
			}
		}
	}
}
