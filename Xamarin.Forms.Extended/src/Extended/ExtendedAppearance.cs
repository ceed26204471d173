using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Groups font, colour and border settings in one bindable object. The three font properties
    /// share their BindableProperty objects with ExtendedFontElement, so values and bindings use
    /// the same keys as other font elements.
    /// </summary>
    public class ExtendedAppearance : BindableObject, IExtendedFontElement
    {
        // Font

        public static readonly BindableProperty FontFamilyProperty = ExtendedFontElement.FontFamilyProperty;
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Defaults to 14.0 and binds two-way. Unlike the other font properties, FontSize is
        /// declared here and not shared.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ExtendedAppearance), 14.0, BindingMode.TwoWay);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty);  }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly BindableProperty FontStyleProperty = ExtendedFontElement.FontStyleProperty;
        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public static readonly BindableProperty FontWeightProperty = ExtendedFontElement.FontWeightProperty;
        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        /// <summary>
        /// The change callbacks do nothing. Font changes only update the stored values and raise
        /// the usual property notifications.
        /// </summary>
        void IExtendedFontElement.OnFontFamilyChanged(string oldValue, string newValue) { }
        void IExtendedFontElement.OnFontStyleChanged(FontStyle oldValue, FontStyle newValue) { }
        void IExtendedFontElement.OnFontWeightChanged(FontWeight oldValue, FontWeight newValue) { }


        // Colors and thickness

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(Selector), Color.Default, BindingMode.TwoWay);

        /// <summary>
        /// Colours default to Color.Default, and border radius and thickness default to 0.0. All of
        /// them bind two-way.
        /// </summary>
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(Selector), Color.Default, BindingMode.TwoWay);

        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(double), typeof(Selector), 0.0, BindingMode.TwoWay);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(Selector), 0.0, BindingMode.TwoWay);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Selector), Color.Default, BindingMode.TwoWay);


        /// <summary>
        /// These are plain CLR properties, not bindable ones. Setting them raises no change
        /// notification and touches neither BorderRadius nor BorderThickness.
        /// </summary>
        public double OriginalBorderRadius { get; set; }
        public double OriginalBorderThickness { get; set; }


        public double BorderRadius
        {
            get { return (double)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }

        public double BorderThickness
        {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
    }
}
