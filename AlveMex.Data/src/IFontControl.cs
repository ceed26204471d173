/*
 * Font and color settings held as strings together with the control's trigger list, and since
 * IContentControl also declares FontFamily, one property can satisfy both interfaces.
 */
namespace AlveMex.Data
{
    using System.Collections.Generic;

    public interface IFontControl
    {
        string Background { get; set; }
        string Foreground { get; set; }
        string FontWeight { get; set; }
        string FontStyle { get; set; }
        string FontSize { get; set; }
        string FontFamily { get; set; }
        List<TriggerBase> Triggers { get; set; }
    }
}
