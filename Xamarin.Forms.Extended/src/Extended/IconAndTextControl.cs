using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A label with an icon at IconPosition, IconSpacing away from the text, inside an optional
    /// border.
    /// </summary>
    public class IconAndTextControl : View, IExtendedFontElement, ILabelAndIcon
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(IconAndTextControl), null, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(IconAndTextControl), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty TextDecorationsProperty = Label.TextDecorationsProperty;
        public static readonly BindableProperty FontFamilyProperty = ExtendedFontElement.FontFamilyProperty;
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(IconAndTextControl), 14d, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty FontStyleProperty = ExtendedFontElement.FontStyleProperty;
        public static readonly BindableProperty FontWeightProperty = ExtendedFontElement.FontWeightProperty;
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(IconAndTextControl), null, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(IconAndTextControl), 20d, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty IconSpacingProperty = BindableProperty.Create(nameof(IconSpacing), typeof(double), typeof(IconAndTextControl), 0d, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty IconPositionProperty = BindableProperty.Create(nameof(IconPosition), typeof(IconPosition), typeof(IconAndTextControl), IconPosition.Left, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty ShowIconAsMonochromeProperty = BindableProperty.Create(nameof(ShowIconAsMonochrome), typeof(bool), typeof(IconAndTextControl), false, BindingMode.TwoWay);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(IconAndTextControl), default(Thickness), BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(IconAndTextControl), 0, BindingMode.TwoWay);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(IconAndTextControl), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(IconAndTextControl), Button.BorderWidthProperty.DefaultValue, BindingMode.TwoWay);
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(LayoutAlignment), typeof(IconAndTextControl), LayoutAlignment.Start, BindingMode.TwoWay);
        public static readonly BindableProperty VerticalContentAlignmentProperty = BindableProperty.Create(nameof(VerticalContentAlignment), typeof(LayoutAlignment), typeof(IconAndTextControl), LayoutAlignment.Center, BindingMode.TwoWay);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public TextDecorations TextDecorations
        {
            get { return (TextDecorations)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public double IconSize
        {
            get { return (double)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public double IconSpacing
        {
            get { return (double)GetValue(IconSpacingProperty); }
            set { SetValue(IconSpacingProperty, value); }
        }

        public IconPosition IconPosition
        {
            get { return (IconPosition)GetValue(IconPositionProperty); }
            set { SetValue(IconPositionProperty, value); }
        }

        public bool ShowIconAsMonochrome
        {
            get { return (bool)GetValue(ShowIconAsMonochromeProperty); }
            set { SetValue(ShowIconAsMonochromeProperty, value); }
        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public LayoutAlignment HorizontalContentAlignment
        {
            get { return (LayoutAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        public LayoutAlignment VerticalContentAlignment
        {
            get { return (LayoutAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        IExtendedFontElement ILabelAndIcon.Font => this;

        void IExtendedFontElement.OnFontFamilyChanged(string oldValue, string newValue) => InvalidateMeasure();
        void IExtendedFontElement.OnFontStyleChanged(FontStyle oldValue, FontStyle newValue) => InvalidateMeasure();
        void IExtendedFontElement.OnFontWeightChanged(FontWeight oldValue, FontWeight newValue) => InvalidateMeasure();

        static void OnMeasureChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((IconAndTextControl)bindable).InvalidateMeasure();
        }
    }
}
