using AlveMex.App.Icons;
using AlveMex.Forms.Platform.WPF;

namespace App.Converters
{
    /// <summary>
    /// Icon names of the project (FontSymbol names) to the font family and glyph the simulated app
    /// draws them with, as the app itself resolves them.
    /// </summary>
    class ProjectIconConverter : IIconConverter
    {
        public bool TryGetFontIcon(string icon, out string fontFamily, out string glyph, string library)
        {
            return FontIconFactory.TryGetFontIcon(icon, out fontFamily, out glyph, library);
        }
    }
}
