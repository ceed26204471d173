namespace Xamarin.Forms.Internals
{
    /// <summary>
    /// The font properties shared by every IExtendedFontElement. A change is reported to the
    /// element through its On...Changed method.
    /// </summary>
    static class ExtendedFontElement
    {
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(IExtendedFontElement.FontFamily), typeof(string), typeof(IExtendedFontElement), default(string),
            propertyChanged: (bindable, oldValue, newValue) => ((IExtendedFontElement)bindable).OnFontFamilyChanged((string)oldValue, (string)newValue));

        public static readonly BindableProperty FontStyleProperty = BindableProperty.Create(nameof(IExtendedFontElement.FontStyle), typeof(FontStyle), typeof(IExtendedFontElement), FontStyle.Normal,
            propertyChanged: (bindable, oldValue, newValue) => ((IExtendedFontElement)bindable).OnFontStyleChanged((FontStyle)oldValue, (FontStyle)newValue));

        public static readonly BindableProperty FontWeightProperty = BindableProperty.Create(nameof(IExtendedFontElement.FontWeight), typeof(FontWeight), typeof(IExtendedFontElement), FontWeight.Regular,
            propertyChanged: (bindable, oldValue, newValue) => ((IExtendedFontElement)bindable).OnFontWeightChanged((FontWeight)oldValue, (FontWeight)newValue));
    }
}
