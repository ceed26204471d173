using System.Threading.Tasks;
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// Wraps an ExtendedButton and registers a loader under each property name, each tied to the
    /// bindable property it sets.
    /// </summary>
    internal sealed class ButtonController : ViewController
    {
        public ButtonController()
            : base(new ExtendedButton())
        {
            // The cast throws unless View holds the button passed to base.
            ExtendedButton button = (ExtendedButton)View;
            // Each repeat fires through RaiseClicked, so repeats reach the Clicked event.
            button.RepeatFunction = RaiseClicked;

            this.AddProperty("IconSpacing", new ScaledDoublePropertyController(ExtendedButton.IconSpacingProperty));
            this.AddProperty("IconPosition", new IconPositionPropertyController(ExtendedButton.IconPositionProperty));
            this.AddProperty("IsChecked", new BooleanPropertyController(ExtendedButton.IsCheckedProperty));
            // Keys need not match property names. "Border" sets BorderColor, "Foreground" sets
            // TextColor and "ShowAsMonochrome" sets ShowIconAsMonochrome, so look a property up by
            // its key.
            this.AddProperty("Border", new ColorPropertyController(Button.BorderColorProperty, Color.Transparent));
            this.AddProperty("BorderThickness", new ScaledDoublePropertyController(Button.BorderWidthProperty, 0d));
            this.AddProperty("CornerRadius", new ScaledIntPropertyController(Button.CornerRadiusProperty, 0));
            this.AddProperty("IsPressed", new BooleanPropertyController(Button.IsPressedProperty));
            this.AddProperty("ButtonType", new ButtonTypePropertyController(ExtendedButton.ButtonTypeProperty));
            this.AddProperty("Padding", new ThicknessPropertyController(Button.PaddingProperty));
            this.AddProperty("RepeatInterval", new IntegerPropertyController(ExtendedButton.RepeatIntervalProperty));
            this.AddProperty("Icon", new IconPropertyController(ExtendedButton.IconProperty));
            this.AddProperty("IconSize", new IconSizePropertyController(ExtendedButton.IconSizeProperty));
            this.AddProperty("Text", new TextPropertyController(Button.TextProperty));
            this.AddProperty("Foreground", new ColorPropertyController(Button.TextColorProperty, Theme.ForegroundColor));
            this.AddProperty("HorizontalContentAlignment", new HorizontalContentAlignmentPropertyController(ExtendedButton.HorizontalContentAlignmentProperty));
            this.AddProperty("VerticalContentAlignment", new VerticalContentAlignmentPropertyController(ExtendedButton.VerticalContentAlignmentProperty));
            this.AddProperty("FontFamily", new StringPropertyController(ExtendedButton.FontFamilyProperty));
            this.AddProperty("FontSize", new FontSizePropertyController(ExtendedButton.FontSizeProperty));
            this.AddProperty("FontStyle", new FontStylePropertyController(ExtendedButton.FontStyleProperty));
            this.AddProperty("FontWeight", new FontWeightPropertyController(ExtendedButton.FontWeightProperty));
            this.AddProperty("ShowAsMonochrome", new BooleanPropertyController(ExtendedButton.ShowIconAsMonochromeProperty));
            this.AddProperty("TextDecorations", new TextDecorationsPropertyController(ExtendedButton.TextDecorationsProperty));
        }

        /// <summary>
        /// Returns the handler's task so the repeat caller can await the Clicked handlers.
        /// </summary>
        private Task RaiseClicked()
        {
            return Triggers.RunEvents("Clicked");
        }
    }
}
