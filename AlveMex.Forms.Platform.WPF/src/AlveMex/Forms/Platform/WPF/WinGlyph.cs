using System.Windows.Controls;

namespace AlveMex.Forms.Platform.WPF
{
    /// <summary>
    /// Text block that shows a font glyph.
    /// </summary>
    public class WinGlyph : TextBlock
    {
    }
}
