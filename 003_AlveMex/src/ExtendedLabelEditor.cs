using Xamarin.Forms;
using Xamarin.Forms.Extended;

sealed class ExtendedLabelEditor : BindableRenderer
{
	/// <summary>
	/// Each Add maps a named property to a binding on the wrapped ExtendedLabel, e.g. "Foreground"
	/// to TextColorProperty with Theme.ForegroundColor as the second argument.
	/// </summary>
	public ExtendedLabelEditor() : base(new ExtendedLabel())
	{
		Add("Text", new PropertyBoundBehavior(ExtendedLabel.TextProperty));
		Add("Foreground", new ColorBinding(ExtendedLabel.TextColorProperty, Theme.ForegroundColor));
		Add("HorizontalTextAlignment", new TextAlignmentConverter(ExtendedLabel.HorizontalTextAlignmentProperty));
		Add("TextDecorations", new TextDecorationsBind(ExtendedLabel.TextDecorationsProperty));
		Add("TextTrimming", new TextTrimmingBind(ExtendedLabel.TextTrimmingProperty));
		Add("TextWrapping", new TextWrappingBind(ExtendedLabel.TextWrappingProperty));
		Add("FontFamily", new StringBind(ExtendedLabel.FontFamilyProperty));
		Add("FontSize", new DoubleBind(ExtendedLabel.FontSizeProperty));
		Add("FontStyle", new FontStyleBind(ExtendedLabel.FontStyleProperty));
		Add("FontWeight", new FontWeightConverter(ExtendedLabel.FontWeightProperty));
	}
}
