/*
 * Subclasses the Forms flyout page renderer without adding any behavior of its own.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.Forms.Platform.Android
{
	public class CustomFlyoutPageRenderer : Xamarin.Forms.Platform.Android.FlyoutPageRenderer
    {
		public CustomFlyoutPageRenderer(Context context) : base(context)
        {
        }
    }
}
