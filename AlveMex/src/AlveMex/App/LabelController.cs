using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
	sealed class LabelController : ViewController
	{
		/// <summary>
		/// Each AddProperty maps a named property to a controller on the wrapped ExtendedLabel, e.g.
		/// "Foreground" to TextColorProperty with Theme.ForegroundColor as the second argument.
		/// </summary>
		public LabelController() : base(new ExtendedLabel())
		{
			AddProperty("Text", new TextPropertyController(ExtendedLabel.TextProperty));
			AddProperty("Foreground", new ColorPropertyController(ExtendedLabel.TextColorProperty, Theme.ForegroundColor));
			AddProperty("HorizontalTextAlignment", new HorizontalTextAlignmentPropertyController(ExtendedLabel.HorizontalTextAlignmentProperty));
			AddProperty("TextDecorations", new TextDecorationsPropertyController(ExtendedLabel.TextDecorationsProperty));
			AddProperty("TextTrimming", new TextTrimmingPropertyController(ExtendedLabel.TextTrimmingProperty));
			AddProperty("TextWrapping", new TextWrappingPropertyController(ExtendedLabel.TextWrappingProperty));
			AddProperty("FontFamily", new StringPropertyController(ExtendedLabel.FontFamilyProperty));
			AddProperty("FontSize", new FontSizePropertyController(ExtendedLabel.FontSizeProperty));
			AddProperty("FontStyle", new FontStylePropertyController(ExtendedLabel.FontStyleProperty));
			AddProperty("FontWeight", new FontWeightPropertyController(ExtendedLabel.FontWeightProperty));
		}
	}
}
