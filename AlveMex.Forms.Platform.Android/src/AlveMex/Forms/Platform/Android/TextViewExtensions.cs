/*
 * Applies trimming, wrapping and a combined label-and-icon to an Android TextView. SetTextAndIcon
 * takes one of three paths: icon with text, icon only, or text only. A font icon becomes a glyph
 * with its own typeface span. An image icon is loaded by CreateBitmapDrawable and drawn through an
 * image span on a placeholder space. Top and Bottom positions put the icon on its own line and use
 * line spacing for the gap, and the drawable is handed back through the out parameter.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AWebkit = Android.Webkit;
using AUri = Android.Net.Uri;

namespace AlveMex.Forms.Platform.Android
{
    static class TextViewExtensions
    {
        /// <summary>
        /// Padding is 20% of the icon size, truncated; for example, 24 gives 4.
        /// </summary>
        private static int GetFontIconPadding(double iconSize)
        {
            return (int)(iconSize * 0.2);
        }

        public static void SetTextTrimming(this TextView textView, TextTrimming textTrimming)
        {
            switch (textTrimming)
            {
                case TextTrimming.None:
                    textView.Ellipsize = null;
                    break;
                case TextTrimming.WordEllipsis:
                    // Word and character ellipsis both truncate at the end, and unknown values
                    // throw.
                    textView.Ellipsize = TextUtils.TruncateAt.End;
                    break;
                case TextTrimming.CharacterEllipsis:
                    textView.Ellipsize = TextUtils.TruncateAt.End;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static void SetTextWrapping(this TextView textView, TextWrapping textTrimming)
        {
            switch (textTrimming)
            {
                case TextWrapping.NoWrap:
                    textView.SetSingleLine(true);
                    break;
                case TextWrapping.Wrap:
                    textView.SetSingleLine(false);
                    // Wrap also lifts any earlier line limit by setting the maximum to
                    // int.MaxValue.
                    textView.SetMaxLines(int.MaxValue);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The path depends on whether the icon is non-null and the text non-empty. Single-line is
        /// set for horizontal positions and for an image-only icon, and cleared for vertical and
        /// text-only layouts.
        /// </summary>
        public static void SetTextAndIcon(this TextView Control, ILabelAndIcon element, string text, ImageSource icon, bool padFontIcon, out Drawable iconDrawable)
        {
            IconPosition position = element.IconPosition;
            double iconSpacing = element.IconSpacing;
            float lineSpacing = 0f;
            var context = Control.Context;
            var font = element.Font;

            Drawable dr = null;

            if (icon != null && !string.IsNullOrEmpty(text))
            {
                // The element's font and size are set on the whole view first, and the icon glyph
                // then overrides them through its span.
                Control.Typeface = font.ToTypeface();
                Control.SetTextSize(ComplexUnitType.Sp, (float)element.FontSize);

                if (icon is FontIconSource)
                {
                    var fontIcon = (FontIconSource)icon;
                    var glyph = fontIcon.Glyph;
                    var iconFont = fontIcon.ToTypeface();

                    // Icon size shrinks by the padding on both sides. Example at density 2 with
                    // IconSize 24: 48 pixels, padding ToPixels(4) = 8, so the glyph is 32 with 8
                    // on each side.
                    var iconSize = (int)context.ToPixels(element.IconSize);
                    var iconPadding = padFontIcon ? (int)context.ToPixels(GetFontIconPadding(element.IconSize)) : 0;

                    iconSize = iconSize - (2 * iconPadding);

                    switch (position)
                    {
                        case IconPosition.Left:
                            var enabledHorizontalText = new SpannableString(glyph + text);
                            // The glyph is prefixed and the span covers exactly its characters.
                            // The last argument adds the icon spacing on the side facing the text.
                            enabledHorizontalText.SetSpan(new HorizontalFontIconSpan(iconFont, fontIcon.Glyph, iconSize, iconPadding, (int)context.ToPixels(iconSpacing) + iconPadding), 0, glyph.Length, SpanTypes.ExclusiveExclusive);
                            // A horizontal icon and its text must share one line.
                            Control.SetSingleLine(true);
                            Control.TextFormatted = enabledHorizontalText;
                            break;
                        case IconPosition.Right:
                            var enabledHorizontalText2 = text + glyph;
                            var enabledHorizontalText2spanned = new SpannableString(enabledHorizontalText2);
                            // Same span with the two padding arguments swapped, so the spacing
                            // falls between the text and the trailing glyph. The range starts at
                            // text.Length.
                            enabledHorizontalText2spanned.SetSpan(new HorizontalFontIconSpan(iconFont, fontIcon.Glyph, iconSize, (int)context.ToPixels(iconSpacing) + iconPadding, iconPadding), text.Length, enabledHorizontalText2.Length, SpanTypes.ExclusiveExclusive);
                            Control.SetSingleLine(true);
                            Control.TextFormatted = enabledHorizontalText2spanned;
                            break;
                        case IconPosition.Top:
                            // The newline puts the glyph on its own line. Icon spacing becomes
                            // extra line spacing, and the typeface and absolute pixel size apply
                            // only to the glyph range.
                            var enabledVerticalText = new SpannableString(glyph + "\n" + text);
                            lineSpacing = context.ToPixels(iconSpacing);
                            enabledVerticalText.SetSpan(new CustomTypefaceSpan(iconFont), 0, glyph.Length, SpanTypes.ExclusiveExclusive);
                            enabledVerticalText.SetSpan(new AbsoluteSizeSpan(iconSize, false), 0, glyph.Length, SpanTypes.ExclusiveExclusive);
                            Control.SetSingleLine(false);
                            Control.TextFormatted = enabledVerticalText;
                            break;
                        case IconPosition.Bottom:
                            var enabledVerticalText2 = text + "\n" + glyph;
                            var enabledVerticalText2spanned = new SpannableString(enabledVerticalText2);
                            lineSpacing = context.ToPixels(iconSpacing);
                            // The ranges count back from the end, so they cover only the trailing
                            // glyph whatever the text length.
                            enabledVerticalText2spanned.SetSpan(new CustomTypefaceSpan(iconFont), enabledVerticalText2.Length - glyph.Length, enabledVerticalText2.Length, SpanTypes.ExclusiveExclusive);
                            enabledVerticalText2spanned.SetSpan(new AbsoluteSizeSpan(iconSize, false), enabledVerticalText2.Length - glyph.Length, enabledVerticalText2.Length, SpanTypes.ExclusiveExclusive);
                            Control.SetSingleLine(false);
                            Control.TextFormatted = enabledVerticalText2spanned;
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else
                {
                    // Non-font icons are loaded as a drawable bounded to IconSize.
                    dr = CreateBitmapDrawable(context, icon, element.IconSize);

                    if (dr != null)
                    {
                        // A single space holds the image span, which draws the drawable in place
                        // of that character.
                        var emptyIcon = " ";

                        switch (position)
                        {
                            case IconPosition.Left:
                                var enabledHorizontalText = new SpannableString(emptyIcon + text);
                                enabledHorizontalText.SetSpan(new HorizontalImageSpan(dr, 0, (int)context.ToPixels(iconSpacing)), 0, emptyIcon.Length, SpanTypes.ExclusiveExclusive);
                                Control.SetSingleLine(true);
                                Control.TextFormatted = enabledHorizontalText;
                                break;
                            case IconPosition.Right:
                                var enabledHorizontalText2 = text + emptyIcon;
                                var enabledHorizontalText2Spanned = new SpannableString(enabledHorizontalText2);
                                // Here the spacing is on the image's left, so it separates the
                                // text from a trailing icon.
                                enabledHorizontalText2Spanned.SetSpan(new HorizontalImageSpan(dr, (int)context.ToPixels(iconSpacing), 0), text.Length, enabledHorizontalText2.Length, SpanTypes.ExclusiveExclusive);
                                Control.SetSingleLine(true);
                                Control.TextFormatted = enabledHorizontalText2Spanned;
                                break;
                            case IconPosition.Top:
                                var enabledVerticalText = new SpannableString(emptyIcon + "\n" + text);
                                lineSpacing = context.ToPixels(iconSpacing);
                                // Top aligns the image to the baseline, while Bottom aligns it to
                                // the bottom of its line.
                                enabledVerticalText.SetSpan(new VerticalImageSpan(dr, SpanAlign.Baseline), 0, emptyIcon.Length, SpanTypes.ExclusiveExclusive);
                                Control.SetSingleLine(false);
                                Control.TextFormatted = enabledVerticalText;
                                break;
                            case IconPosition.Bottom:
                                var enabledVerticalText2 = text + "\n" + emptyIcon;
                                var enabledVerticalText2Spanned = new SpannableString(enabledVerticalText2);
                                lineSpacing = context.ToPixels(iconSpacing);
                                enabledVerticalText2Spanned.SetSpan(new VerticalImageSpan(dr, SpanAlign.Bottom), enabledVerticalText2.Length - emptyIcon.Length, enabledVerticalText2.Length, SpanTypes.ExclusiveExclusive);
                                Control.SetSingleLine(false);
                                Control.TextFormatted = enabledVerticalText2Spanned;
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                    else
                    {
                        // We didn't get a drawable; remove the icon and just display the text
                        Control.Typeface = font.ToTypeface();
                        Control.SetTextSize(ComplexUnitType.Sp, (float)element.FontSize);
                        Control.SetSingleLine(false);
                        Control.Text = text;
                    }
                }
            }
            else if (icon != null)
            {
                //No Text, meaning icon only
                if (icon is FontIconSource)
                {
                    var fontIcon = (FontIconSource)icon;

                    Control.Typeface = fontIcon.ToTypeface();
                    // Icon-only glyphs are sized in Dip, so unlike text sized in Sp they do not
                    // follow the system font scale.
                    Control.SetTextSize(ComplexUnitType.Dip, (float)element.IconSize);

                    Control.Text = fontIcon.Glyph;
                }
                else
                {
                    dr = CreateBitmapDrawable(context, icon, element.IconSize);

                    if (dr != null)
                    {
                        var enabledHorizontalText = new SpannableString(" ");
                        // ImageSpan draws the drawable at the size of its bounds, which
                        // CreateBitmapDrawable has set.
                        enabledHorizontalText.SetSpan(new ImageSpan(dr, SpanAlign.Bottom), 0, 1, SpanTypes.ExclusiveExclusive);
                        Control.SetSingleLine(true);
                        Control.TextFormatted = enabledHorizontalText;
                    }
                    else
                    {
                        Control.Text = null;
                    }
                }
            }
            else
            {
                //No Icon, meaning text only
                if (!string.IsNullOrEmpty(text))
                {
                    Control.Typeface = font.ToTypeface();
                    Control.SetTextSize(ComplexUnitType.Sp, (float)element.FontSize);
                    Control.SetSingleLine(false);
                    Control.Text = text;
                }
                else
                {
                    Control.Text = null;
                }
            }

            // Applied on every path, so horizontal and text-only layouts reset to zero any extra
            // spacing left by an earlier Top or Bottom layout.
            Control.SetLineSpacing(lineSpacing, 1f);

            // Return out the drawable so it doesn't get disposed
            iconDrawable = dr;
        }

        /// <summary>
        /// Takes the drawable from an ExtendedFileImageSource through ImageManager, or from a
        /// NativeImageSource whose Source is a Drawable. Any other source, or a missing drawable,
        /// yields an empty ColorDrawable. Every result gets bounds within a square of the icon size
        /// in pixels, so the return value is never null.
        /// </summary>
        static Drawable CreateBitmapDrawable(global::Android.Content.Context context, ImageSource imageSource, double size)
        {
            Drawable drawable = null;

            var extendedFileImageSource = imageSource as ExtendedFileImageSource;
            if (extendedFileImageSource != null)
            {
                drawable = ImageManager.GetDrawable(extendedFileImageSource);
            }
            else
            {
                var nativeImageSource = imageSource as NativeImageSource;
                if (nativeImageSource != null)
                {
                    drawable = nativeImageSource.Source as Drawable;
                }
            }

            var iconSize = (int)context.ToPixels(size);
            if (drawable != null)
            {
                var bitmapDrawable = drawable as BitmapDrawable;
                if (bitmapDrawable != null)
                {
                    // preserve width/height ratio
                    var scaledSize = Xamarin.Forms.Extended.ImageHelper.GetScaledSize(bitmapDrawable.Bitmap.Width, bitmapDrawable.Bitmap.Height, iconSize, iconSize);
                    bitmapDrawable.SetBounds(0, 0, (int)scaledSize.Width, (int)scaledSize.Height);
                }
                else
                {
                    // Drawables other than bitmaps are stretched to fill the whole square.
                    drawable.SetBounds(0, 0, iconSize, iconSize);
                }
            }
            else
            {
                // empty drawable
                drawable = new ColorDrawable();
                drawable.SetBounds(0, 0, iconSize, iconSize);
            }
            return drawable;
        }
    }
}
