/*
 * Extends the AppCompat tabbed page renderer so that, when an element is attached, the
 * selected-tab indicator takes Theme.AccentColor. Which TabLayout it looks for depends on
 * Theme.IsDarkBackground.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Xamarin.Forms.Extended;
using Resource = AlveMex.Forms.Platform.Android.Resource;
using Google.Android.Material.Tabs;

namespace AlveMex.Forms.Platform.Android
{
	public class CustomTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
		public CustomTabbedPageRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null)
			{
				TabLayout tabLayout;
				if (Theme.IsDarkBackground)
				{
					// Only the tab bar id matching the current background is looked up. If that
					// layout is absent, the indicator color is left as it is.
					tabLayout = base.FindViewById<TabLayout>(Resource.Id.dark_tabbar);
				}
				else
				{
					tabLayout = base.FindViewById<TabLayout>(Resource.Id.light_tabbar);
				}
				if (tabLayout != null)
				{
					tabLayout.SetSelectedTabIndicatorColor(Theme.AccentColor.ToAndroid());
				}
			}
		}
	}
}
