using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// Wraps an ExtendedButton and registers a loader under each property name, each tied to the
    /// bindable property it sets.
    /// </summary>
    internal sealed class ExtendedButtonWrapper : BindableRenderer
    {
        public ExtendedButtonWrapper()
            : base(new ExtendedButton())
        {
            // The cast throws unless viewCore holds the button passed to base.
            ExtendedButton button = (ExtendedButton)viewCore;
            // Each repeat fires through RaiseClicked, so repeats reach the Clicked event.
            button.RepeatFunction = RaiseClicked;

            this.SetPropertyLoader("IconSpacing", new ThicknessStyleSetter(ExtendedButton.IconSpacingProperty));
            this.SetPropertyLoader("IconPosition", new IconPositionConverter(ExtendedButton.IconPositionProperty));
            this.SetPropertyLoader("IsChecked", new BoolStringConverter(ExtendedButton.IsCheckedProperty));
            // Keys need not match property names. "Border" sets BorderColor, "Foreground" sets
            // TextColor and "ShowAsMonochrome" sets ShowIconAsMonochrome, so look a property up by
            // its key.
            this.SetPropertyLoader("Border", new ColorBinding(Button.BorderColorProperty, Color.Transparent));
            this.SetPropertyLoader("BorderThickness", new ThicknessStyleSetter(Button.BorderWidthProperty, 0d));
            this.SetPropertyLoader("CornerRadius", new ScaledIntegerConverter(Button.CornerRadiusProperty, 0));
            this.SetPropertyLoader("IsPressed", new BoolStringConverter(Button.IsPressedProperty));
            this.SetPropertyLoader("ButtonType", new ButtonTypeBinding(ExtendedButton.ButtonTypeProperty));
            this.SetPropertyLoader("Padding", new BindablePropertyHandler(Button.PaddingProperty));
            this.SetPropertyLoader("RepeatInterval", new RepeatIntervalBinding(ExtendedButton.RepeatIntervalProperty));
            this.SetPropertyLoader("Icon", new ImageSourceConverter(ExtendedButton.IconProperty));
            this.SetPropertyLoader("IconSize", new IconSizeBinding(ExtendedButton.IconSizeProperty));
            this.SetPropertyLoader("Text", new PropertyBoundBehavior(Button.TextProperty));
            this.SetPropertyLoader("Foreground", new ColorBinding(Button.TextColorProperty, Theme.ForegroundColor));
            this.SetPropertyLoader("HorizontalContentAlignment", new HorizontalAlignmentBinding(ExtendedButton.HorizontalContentAlignmentProperty));
            this.SetPropertyLoader("VerticalContentAlignment", new AlignmentConverter(ExtendedButton.VerticalContentAlignmentProperty));
            this.SetPropertyLoader("FontFamily", new FontFamilyBinding(ExtendedButton.FontFamilyProperty));
            this.SetPropertyLoader("FontSize", new FontSizeBinding(ExtendedButton.FontSizeProperty));
            this.SetPropertyLoader("FontStyle", new FontStyleBinding(ExtendedButton.FontStyleProperty));
            this.SetPropertyLoader("FontWeight", new FontWeightConverter(ExtendedButton.FontWeightProperty));
            this.SetPropertyLoader("ShowAsMonochrome", new BoolStringConverter(ExtendedButton.ShowIconAsMonochromeProperty));
            this.SetPropertyLoader("TextDecorations", new TextDecorationsBinding(ExtendedButton.TextDecorationsProperty));
        }

        /// <summary>
        /// Returns the handler's task so the repeat caller can await the Clicked handlers.
        /// </summary>
        private Task RaiseClicked()
        {
            return GetEventHandler().InvokeEvent("Clicked");
        }
    }
}
