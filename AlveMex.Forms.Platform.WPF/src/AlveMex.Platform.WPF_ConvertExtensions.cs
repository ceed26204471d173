/*
 * Extension methods that map Xamarin.Forms text settings onto their WPF counterparts. Any value
 * without a matching case gets a fixed fallback: null for decorations, NoWrap for wrapping and
 * None for trimming.
 */
using Xamarin.Forms;

internal static class TextExtensions
{
    /// <summary>
    /// Only an exact Underline or Strikethrough value maps to a WPF collection. Any other value,
    /// such as None or both flags set together, returns null, and this leaves the target with no
    /// decoration.
    /// </summary>
    internal static System.Windows.TextDecorationCollection ToWindowsTextDecorations(this TextDecorations value)
    {
        switch (value)
        {
            case TextDecorations.Underline:
                {
                    return System.Windows.TextDecorations.Underline;
                }

            case TextDecorations.Strikethrough:
                {
                    return System.Windows.TextDecorations.Strikethrough;
                }
            default:
                return null;
        }
    }


    /// <summary>
    /// Both Wrap and any unrecognised value end up as a definite WPF value, with NoWrap as the
    /// default.
    /// </summary>
    internal static System.Windows.TextWrapping ToWindowsTextWrapping(this Xamarin.Forms.Extended.TextWrapping value)
    {
        switch (value)
        {
            case Xamarin.Forms.Extended.TextWrapping.Wrap:
                {
                    return System.Windows.TextWrapping.Wrap;
                }

            case Xamarin.Forms.Extended.TextWrapping.NoWrap:
                {
                    return System.Windows.TextWrapping.NoWrap;
                }
            default:
                return System.Windows.TextWrapping.NoWrap;
        }
    }

    /// <summary>
    /// The two ellipsis modes map one to one. Anything else trims nothing.
    /// </summary>
    internal static System.Windows.TextTrimming ToWindowsTextTrimming(this Xamarin.Forms.Extended.TextTrimming value)
    {
        switch (value)
        {
            case Xamarin.Forms.Extended.TextTrimming.None:
                {
                    return System.Windows.TextTrimming.None;
                }

            case Xamarin.Forms.Extended.TextTrimming.CharacterEllipsis:
                {
                    return System.Windows.TextTrimming.CharacterEllipsis;
                }
            case Xamarin.Forms.Extended.TextTrimming.WordEllipsis:
                {
                    return System.Windows.TextTrimming.WordEllipsis;
                }
            default:
                return System.Windows.TextTrimming.None;
        }
    }
}
