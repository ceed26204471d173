using System.ComponentModel;

namespace Xamarin.Forms.Internals
{
    /// <summary>
    /// Read-only view of text-plus-icon layout settings. Font supplies family, style and weight.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ILabelAndIcon
    {
        IExtendedFontElement Font { get; }
        double FontSize { get; }
        double IconSize { get; }
        double IconSpacing { get; }
        Extended.IconPosition IconPosition { get; }
        bool ShowIconAsMonochrome { get; }
    }
}
