/*
 * Image, background and foreground settings held as strings, plus a trigger list, for controls
 * that show an image.
 */
namespace AlveMex.Data
{
    using System.Collections.Generic;

    public interface IImageControl
    {
        string Image { get; set; }
        string Background { get; set; }
        string Foreground { get; set; }
        List<TriggerBase> Triggers { get; set; }
    }
}
