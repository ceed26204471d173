namespace AlveMex.Forms.Platform.WPF
{
    /// <summary>
    /// Maps an icon name to a font family and glyph.
    /// </summary>
    public interface IIconConverter
    {
        bool TryGetFontIcon(string icon, out string fontFamily, out string glyph, string library);
    }

    /// <summary>
    /// The host sets Converter before any icon is shown.
    /// </summary>
    public static class IconConverterManager
    {
        public static IIconConverter Converter { get; set; }
    }

    public static class IconAndTextControlStyleKeys
    {
        /// <summary>
        /// Resource key of the font family string used for named icons.
        /// </summary>
        public const string DefaultIconFontFamily = nameof(DefaultIconFontFamily);
    }
}
