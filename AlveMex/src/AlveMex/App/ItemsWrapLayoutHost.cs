/*
 * Wraps a new ItemsWrapLayout in a LayoutWrapper, registers converters for its Orientation,
 * ItemWidth and ItemHeight properties, and sets spacing to zero at construction.
 */
using Xamarin.Forms;

namespace AlveMex.App
{
	sealed internal class ItemsWrapLayoutHost : LayoutWrapper
	{
		public ItemsWrapLayoutHost()
			:
			base
			(
				new Xamarin.Forms.ItemsWrapLayout()
			)
		{
			DefineProperty("Orientation", new OrientationEnumValueConverter(WrapLayout.OrientationProperty));
			DefineProperty("ItemWidth", new ThicknessStyleSetter(Xamarin.Forms.ItemsWrapLayout.ItemWidthProperty));
			DefineProperty("ItemHeight", new ThicknessStyleSetter(Xamarin.Forms.ItemsWrapLayout.ItemHeightProperty));

			((WrapLayout)Layout()).Spacing = 0;
		}

		/// <summary>
		/// Hides the base method so callers get the wrapped layout as an ItemsWrapLayout through a
		/// cast.
		/// </summary>
		public new Xamarin.Forms.ItemsWrapLayout Layout()
		{
			return (Xamarin.Forms.ItemsWrapLayout)base.Layout();
		}
	}
}
