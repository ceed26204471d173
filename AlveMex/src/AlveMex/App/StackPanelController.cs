using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App
{
internal sealed class StackPanelController : LayoutController
{
	public StackPanelController() : base(new StackLayout())
	{
		AddProperty("Orientation", new StackOrientationPropertyController(StackLayout.OrientationProperty));

		// Children are packed with no gap unless a margin is set on them.
		Layout().Spacing = 0;
	}

	public StackLayout Layout()
	{
		return (StackLayout)base.Control;
	}
}
}
