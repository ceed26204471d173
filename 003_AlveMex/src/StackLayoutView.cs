using Xamarin.Forms;

internal sealed class StackLayoutView : LayoutWrapper
{
	public StackLayoutView() : base(new StackLayout())
	{
		SetPropertyHandler("Orientation", new EnumPropertyBinding(StackLayout.OrientationProperty));

		// Children are packed with no gap unless a margin is set on them.
		Layout().Spacing = 0;
	}

	public StackLayout Layout()
	{
		return (StackLayout)base.GetControl();
	}
}
