/*
 * Extends the Forms entry renderer. On devices older than Lollipop, a text color change also tints
 * the edit field's background, and on newer devices only the base behavior runs.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.Forms.Platform.Android
{
	public class ExtendedEntryRenderer : EntryRenderer
	{
		public ExtendedEntryRenderer(Context context) : base(context)
		{
			AutoPackage = false;
		}
      
      protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
      {
		  base.OnElementChanged(e);
		}

		protected override void UpdateTextColor(Xamarin.Forms.Color color)
		{

			base.UpdateTextColor(color);
			if (Control != null && !Xamarin.Forms.Forms.IsLollipopOrNewer)
			{
				// Builds a single-color state list, so the background tint is the text color in
				// every state.
				Control.SupportBackgroundTintList = global::Android.Content.Res.ColorStateList.ValueOf(color.ToAndroid());
			}
		}
	}
}
