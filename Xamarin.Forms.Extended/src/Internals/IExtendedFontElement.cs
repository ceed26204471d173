using System.ComponentModel;

namespace Xamarin.Forms.Internals
{
    /// <summary>
    /// Hidden from IntelliSense. It is the contract ExtendedAppearance implements explicitly, with
    /// old and new values passed to each callback.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IExtendedFontElement
    {
        FontStyle FontStyle { get; }
        FontWeight FontWeight { get; }
        string FontFamily { get; }

        void OnFontFamilyChanged(string oldValue, string newValue);
        void OnFontWeightChanged(FontWeight oldValue, FontWeight newValue);
        void OnFontStyleChanged(FontStyle oldValue, FontStyle newValue);
    }
}
