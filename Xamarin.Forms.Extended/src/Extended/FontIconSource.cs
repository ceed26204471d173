/*
 * An ImageSource described by a glyph string plus font family, style and weight. A change to the
 * glyph, or to any of the font properties, calls OnSourceChanged so anything using the source can
 * rebuild the image. The font properties are shared objects from ExtendedFontElement, whose change
 * notifications arrive here through the IExtendedFontElement methods at the end of the class.
 * CachedImage is an untyped slot that code outside this class can read and set.
 */
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Extended
{
    public class FontIconSource : ImageSource, IExtendedFontElement
    {
        /// <summary>
        /// These are the same BindableProperty instances that ExtendedFontElement defines, not new
        /// ones registered for this type.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = ExtendedFontElement.FontFamilyProperty;
        public static readonly BindableProperty FontStyleProperty = ExtendedFontElement.FontStyleProperty;
        public static readonly BindableProperty FontWeightProperty = ExtendedFontElement.FontWeightProperty;

        /// <summary>
        /// The default is null, and each change calls OnGlyphChanged.
        /// </summary>
        public static readonly BindableProperty GlyphProperty = BindableProperty.Create(nameof(Glyph), typeof(string),
            typeof(FontIconSource), null, BindingMode.TwoWay, propertyChanged: OnGlyphChanged);

        public string Glyph
        {
            get => (string) GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }

        static void OnGlyphChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FontIconSource) bindable).OnSourceChanged();
        }

        /// <summary>
        /// Gets or sets the FontFamily property, to apply a specific font.
        /// </summary>
        /// <value>The name of the font family to apply.</value>
        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public FontStyle FontStyle
        {
            get => (FontStyle)GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }
        
        public object CachedImage { get; set; }

        /// <summary>
        /// Each font callback ignores its old and new values and only signals that the source has
        /// changed.
        /// </summary>
        void IExtendedFontElement.OnFontFamilyChanged(string oldValue, string newValue) => OnSourceChanged();
        void IExtendedFontElement.OnFontStyleChanged(FontStyle oldValue, FontStyle newValue) => OnSourceChanged();
        void IExtendedFontElement.OnFontWeightChanged(FontWeight oldValue, FontWeight newValue) => OnSourceChanged();
    }
}
