/*
 * Content-control settings made of a name and a single BaseControl1 child as Content, plus
 * padding, visibility, hit-testing, enabled state and font family, all held as strings rather than
 * typed values.
 */
namespace AlveMex.Data
{
    public interface IContentControl
    {
        string Name { get; set; }
        BaseControl1 Content { get; set; }
        string Padding { get; set; }
        string IsHitTestVisible { get; set; }
        string IsVisible { get; set; }
        string IsEnabled { get; set; }
        string FontFamily { get; set; }
    }
}
