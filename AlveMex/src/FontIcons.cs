/*
 * Maps FontSymbol values to a pair of font family string and glyph string for the icon fonts the
 * UI draws with. TryGetFontIcon and both source builders go through GetGlyph, which first sends a
 * fixed group of symbols to the custom icomoon font. For all other symbols it picks the Segoe MDL2
 * or the Material Icons table from the requested family or the platform default. Either table can
 * still send single symbols to the custom font, and every family string is resolved per
 * Device.RuntimePlatform, because Android and WPF need a file or resource path instead of a bare
 * name. No state is kept between calls.
 */
using AlveMex.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

/// <summary>
/// The class has no fields, so a result depends only on the symbol, the requested family and
/// Device.RuntimePlatform at the time of the call.
/// </summary>
internal static class FontIcons
{
    /// <summary>
    /// Parses name into a FontSymbol and resolves it through GetGlyph. preferredFamily only matters
    /// for symbols that are not sent to the custom font, and only the exact strings Segoe MDL2
    /// Assets and Material Icons Outlined select a table; any other value ends in the Material
    /// table.
    /// </summary>
    public static bool TryGetFontIcon(string name, out string fontFamily, out string glyph, string preferredFamily)
    {
        FontSymbol symbol;
        // This overload of Enum.TryParse is case-sensitive and also accepts numeric strings, so
        // "Lamp" parses but "lamp" does not. A value that parses but matches no case in the chosen
        // table makes GetGlyph throw NotSupportedException, and this method does not catch it, so
        // the caller gets the exception instead of false.
        if (Enum.TryParse<FontSymbol>(name, out symbol))
        {
            // Example: name "Lamp" with preferredFamily null on Android takes the platform default
            // Material Icons Outlined, so fontFamily becomes the fonts/materialiconsoutlined.ttf
            // path. The same call on UWP returns the Segoe MDL2 Assets family with a Segoe glyph.
            ValueTuple<string, string> icon = FontIcons.GetGlyph(symbol, preferredFamily);
            fontFamily = icon.Item1;
            glyph = icon.Item2;
            return true;
        }
        // Out parameters must be assigned on every path, so a failed parse sets both to null and
        // returns false.
        fontFamily = null;
        glyph = null;
        return false;
    }

    /// <summary>
    /// Chooses the table used when the caller names no family: Segoe MDL2 Assets on UWP, and
    /// Material Icons Outlined on every other platform, WPF, Android and iOS included. Both results
    /// are non-null literals.
    /// </summary>
    private static string GetDefaultFontFamily()
    {
        if (Device.RuntimePlatform == "UWP")
        {
            return "Segoe MDL2 Assets";
        }
        return "Material Icons Outlined";
    }

    /// <summary>
    /// Builds a FontIconSource from a single GetGlyph call, so the family and the glyph always
    /// belong together. Symbols that no table supports throw NotSupportedException from here.
    /// </summary>
    public static FontIconSource ToFontIconSource(FontSymbol symbol)
    {
        // Passing null means callers cannot choose a table: on UWP they get Segoe, elsewhere
        // Material, and the custom-font symbols ignore the platform.
        ValueTuple<string, string> icon = FontIcons.GetGlyph(symbol, null);
        return new FontIconSource
        {
            FontFamily = icon.Item1,
            Glyph = icon.Item2
        };
    }

    /// <summary>
    /// Resolves the symbol the same way as ToFontIconSource and copies uri onto the result
    /// unchanged; uri is not checked here.
    /// </summary>
    public static UriFontIconSource ToFontImageSource(string uri, FontSymbol symbol)
    {
        // As in ToFontIconSource, the null preference leaves the choice of table to the platform
        // default.
        ValueTuple<string, string> icon = FontIcons.GetGlyph(symbol, null);
        return new UriFontIconSource
        {
            Uri = uri,
            FontFamily = icon.Item1,
            Glyph = icon.Item2
        };
    }

    /// <summary>
    /// Returns the pair as (family, glyph). The order matters: the symbols listed in the switch
    /// below go to the custom font whatever fontFamily says, and only the default branch reads the
    /// requested family. Assigning the default to fontFamily changes only this method's copy, not
    /// the caller's variable.
    /// </summary>
    private static ValueTuple<string, string> GetGlyph(FontSymbol symbol, string fontFamily)
    {
        ValueTuple<string, string> result;
        // Example: Kitchen with fontFamily "Segoe MDL2 Assets" on iOS returns (icomoon, its custom
        // glyph). The Segoe request is never read, because Kitchen is matched before the default
        // branch.
        switch (symbol)
        {
            // These symbols exist only in the custom font. They return the same pair for every
            // requested family, and the only thing that varies is the family string per platform.
            case FontSymbol.DayTime:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE900");
                break;
            case FontSymbol.NightTime:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE901");
                break;
            case FontSymbol.DarkMode:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE902");
                break;
            case FontSymbol.LightMode:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE903");
                break;
            case FontSymbol.PlayThrill:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE904");
                break;
            case FontSymbol.KeyLarge:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE905");
                break;
            case FontSymbol.KeyMedium:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE906");
                break;
            case FontSymbol.Key:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE907");
                break;
            case FontSymbol.KeySmall:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE908");
                break;
            case FontSymbol.Pistol:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE909");
                break;
            case FontSymbol.Kitchen:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE91A");
                break;
            case FontSymbol.Swimming:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE91B");
                break;
            case FontSymbol.Billiard:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE91C");
                break;
            case FontSymbol.AllOn:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE91D");
                break;
            case FontSymbol.AllOff:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE924");
                break;
            case FontSymbol.CityLights:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE925");
                break;
            case FontSymbol.Bad:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE926");
                break;
            case FontSymbol.ExclamationMarks:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE928");
                break;
            case FontSymbol.House:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE929");
                break;
            case FontSymbol.Bulb:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE92A");
                break;
            case FontSymbol.Guest:
                result = new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE927");
                break;
            default:
            {
                // A null preference takes the platform default. That default is never null, so for
                // these symbols one of the two named tables is always chosen.
                if (fontFamily == null)
                {
                    fontFamily = FontIcons.GetDefaultFontFamily();
                }
                // From here family holds either one of the two default strings or the caller's own
                // value.
                string family = fontFamily;
                if (family != null)
                {
                    // The comparison is exact and case-sensitive, so a value such as "segoe mdl2
                    // assets" misses it and falls through to the Material table.
                    if (family == "Segoe MDL2 Assets")
                    {
                        return FontIcons.GetSegoeGlyph(symbol);
                    }
                    // On UWP this branch is reached only when the caller asks for Material
                    // explicitly. On other platforms it is the normal path for symbols that are
                    // not custom-only.
                    if (family == "Material Icons Outlined")
                    {
                        return FontIcons.GetMaterialGlyph(symbol);
                    }
                }
                // Any other requested family, such as the custom font's own name, is ignored here
                // and the Material table is used.
                result = FontIcons.GetMaterialGlyph(symbol);
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Glyph table for Segoe MDL2 Assets. Most symbols set glyph and fall through to the family
    /// resolution at the end, but a few return a custom-font pair at once and skip that resolution.
    /// A symbol with no case here throws NotSupportedException.
    /// </summary>
    private static ValueTuple<string, string> GetSegoeGlyph(FontSymbol symbol)
    {
        string glyph;
        // Each case either sets glyph and breaks out to the Segoe family string, or returns a
        // complete custom-font pair right away.
        switch (symbol)
        {
            case FontSymbol.Home:
                glyph = "\uE710";
                break;
            case FontSymbol.Lamp:
                glyph = "\uE704";
                break;
            case FontSymbol.Shutter:
                glyph = "\uE72B";
                break;
            case FontSymbol.SofaEmpty:
                glyph = "\uF5FC";
                break;
            case FontSymbol.Sofa:
                glyph = "\uF5F2";
                break;
            case FontSymbol.SofaArm:
                glyph = "\uF5F3";
                break;
            case FontSymbol.SofaParsons:
                glyph = "\uF5F4";
                break;
            case FontSymbol.SofaQueen:
                glyph = "\uF5F5";
                break;
            case FontSymbol.SofaSingle:
                glyph = "\uF5F6";
                break;
            case FontSymbol.SofaSingleArm:
                glyph = "\uF5F7";
                break;
            case FontSymbol.SofaSingleParsons:
                glyph = "\uF5F8";
                break;
            case FontSymbol.SofaSingleQueen:
                glyph = "\uF5F9";
                break;
            case FontSymbol.SofaSingleStuffed:
                glyph = "\uF5FA";
                break;
            case FontSymbol.SofaStuffed:
                glyph = "\uF5FB";
                break;
            case FontSymbol.SofaRoundStool:
                glyph = "\uF608";
                break;
            case FontSymbol.BrightnessLow:
                glyph = "\uEA8F";
                break;
            case FontSymbol.BrightnessMedium:
                glyph = "\uE702";
                break;
            case FontSymbol.BrightnessHigh:
                glyph = "\uEA99";
                break;
            case FontSymbol.Yoga:
                // Yoga is drawn from the custom font even when Segoe is chosen. The Material table
                // sends it to the custom font too, but with a different glyph.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE91E");
            case FontSymbol.Gamepad:
                glyph = "\uE722";
                break;
            case FontSymbol.Fan:
                glyph = "\uE711";
                break;
            case FontSymbol.Comment:
                glyph = "\uE70D";
                break;
            case FontSymbol.Headphone1:
                glyph = "\uE76B";
                break;
            case FontSymbol.Headphone2:
                glyph = "\uE76C";
                break;
            case FontSymbol.Bed:
                glyph = "\uE70E";
                break;
            case FontSymbol.Temperature:
                glyph = "\uE753";
                break;
            case FontSymbol.Shower:
                glyph = "\uE74D";
                break;
            case FontSymbol.Star:
                glyph = "\uE75F";
                break;
            case FontSymbol.Pressure:
                glyph = "\uEBE6";
                break;
            case FontSymbol.Cake:
                glyph = "\uE958";
                break;
            case FontSymbol.Allergies:
                glyph = "\uE8E0";
                break;
            case FontSymbol.Border:
                glyph = "\uE74B";
                break;
            case FontSymbol.Car:
                glyph = "\uEB42";
                break;
            case FontSymbol.BedSingle:
                glyph = "\uE70F";
                break;
            case FontSymbol.BedKing:
                glyph = "\uE9E9";
                break;
            case FontSymbol.SwimData:
                // SwimData leaves Segoe for the custom font here, while the Material table keeps
                // it in Material Icons. Stable, Trim, Speakers and Friends below follow the same
                // pattern.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE91F");
            case FontSymbol.City:
                glyph = "\uEB9D";
                break;
            case FontSymbol.DisableUpdates:
                glyph = "\uECAD";
                break;
            case FontSymbol.Backlight:
                glyph = "\uF12B";
                break;
            case FontSymbol.Droplet:
                glyph = "\uE72A";
                break;
            case FontSymbol.Stable:
                // Stable comes from the custom font under Segoe but from Material Icons under the
                // Material table.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE920");
            case FontSymbol.CurtainOpen:
                glyph = "\uE7FC";
                break;
            case FontSymbol.Microwave:
                glyph = "\uEC4A";
                break;
            case FontSymbol.SentimentDissatisfied:
                glyph = "\uE774";
                break;
            case FontSymbol.Ac:
                glyph = "\uEB51";
                break;
            case FontSymbol.HidingInProgress:
                glyph = "\uE9CE";
                break;
            case FontSymbol.BabyChangingStation:
                glyph = "\uE81C";
                break;
            case FontSymbol.RoundedCorner:
                glyph = "\uE80F";
                break;
            case FontSymbol.SlowMotion:
                glyph = "\uE8F1";
                break;
            case FontSymbol.Undo:
                glyph = "\uEA80";
                break;
            case FontSymbol.Miscellaneous:
                glyph = "\uE945";
                break;
            case FontSymbol.Tapas:
                glyph = "\uE8E1";
                break;
            case FontSymbol.Airplane:
                glyph = "\uE71B";
                break;
            case FontSymbol.Broom:
                glyph = "\uEA37";
                break;
            case FontSymbol.LineStyle:
                glyph = "\uE72E";
                break;
            case FontSymbol.NewFolder:
                glyph = "\uEA69";
                break;
            case FontSymbol.BrightnessKeyboard:
                glyph = "\uE700";
                break;
            case FontSymbol.Volume:
                glyph = "\uE720";
                break;
            case FontSymbol.ReplyAll:
                glyph = "\uE708";
                break;
            case FontSymbol.Stairs:
                glyph = "\uE712";
                break;
            case FontSymbol.Setting:
                glyph = "\uE8B2";
                break;
            case FontSymbol.Clock:
                glyph = "\uE90B";
                break;
            case FontSymbol.PoweredAddress:
                glyph = "\uEC4F";
                break;
            case FontSymbol.Recycle:
                glyph = "\uE74F";
                break;
            case FontSymbol.Repair:
                glyph = "\uE893";
                break;
            case FontSymbol.Send:
                glyph = "\uE790";
                break;
            case FontSymbol.SingleBed:
                glyph = "\uE769";
                break;
            case FontSymbol.World:
                glyph = "\uEC4E";
                break;
            case FontSymbol.AppLockOpen:
                glyph = "\uE768";
                break;
            case FontSymbol.Dehumidifier:
                glyph = "\uE716";
                break;
            case FontSymbol.Camera:
                glyph = "\uE77B";
                break;
            case FontSymbol.Bedroom:
                glyph = "\uEB9F";
                break;
            case FontSymbol.Trim:
                // Trim comes from the custom font only in this table; the Material table uses a
                // Material glyph for it.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE921");
            case FontSymbol.CurtainClose:
                glyph = "\uE7E8";
                break;
            case FontSymbol.EventToDoLogo:
                glyph = "\uE892";
                break;
            case FontSymbol.Speakers:
                // Speakers comes from the custom font only in this table as well.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE922");
            case FontSymbol.CurtainSemi:
                glyph = "\uE967";
                break;
            case FontSymbol.Strikethrough:
                glyph = "\uE7C8";
                break;
            case FontSymbol.Inbox:
                glyph = "\uE72C";
                break;
            case FontSymbol.ShowBcc:
                glyph = "\uE951";
                break;
            case FontSymbol.Telephone:
                glyph = "\uE8EE";
                break;
            case FontSymbol.OpenInNewWindow:
                glyph = "\uE8ED";
                break;
            case FontSymbol.Share:
                glyph = "\uE751";
                break;
            case FontSymbol.PriorityNew:
                glyph = "\uEB9E";
                break;
            case FontSymbol.PressingSpeed:
                glyph = "\uE74E";
                break;
            case FontSymbol.Rotate90DegreesCcw:
                glyph = "\uE957";
                break;
            case FontSymbol.History:
                glyph = "\uE713";
                break;
            case FontSymbol.LightSettingDescription:
                glyph = "\uEA18";
                break;
            case FontSymbol.WhatsApp:
                glyph = "\uE8B1";
                break;
            case FontSymbol.PageRight:
                glyph = "\uE786";
                break;
            case FontSymbol.Friends:
                // Friends is the last symbol that this table sends to the custom font; under
                // Material it keeps a Material glyph.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE923");
            case FontSymbol.CurtainSegment:
                glyph = "\uE7F5";
                break;
            case FontSymbol.Down:
                glyph = "\uE734";
                break;
            case FontSymbol.ImportExport:
                glyph = "\uE71A";
                break;
            case FontSymbol.DevUpdate:
                glyph = "\uEDA2";
                break;
            case FontSymbol.Contact:
                glyph = "\uE706";
                break;
            case FontSymbol.Volume2:
                glyph = "\uE895";
                break;
            case FontSymbol.Accept:
                glyph = "\uE9CA";
                break;
            case FontSymbol.Repaint:
                glyph = "\uEC12";
                break;
            case FontSymbol.TestBeaker:
                glyph = "\uE93C";
                break;
            case FontSymbol.MyMoviesTV:
                glyph = "\uE7F4";
                break;
            case FontSymbol.Dislike:
                glyph = "\uE785";
                break;
            case FontSymbol.Flag:
                glyph = "\uE74A";
                break;
            case FontSymbol.Edit:
                glyph = "\uE88E";
                break;
            case FontSymbol.DockRight:
                glyph = "\uE714";
                break;
            case FontSymbol.Light:
                glyph = "\uE767";
                break;
            case FontSymbol.Manual:
                glyph = "\uE726";
                break;
            case FontSymbol.Mouse4:
                glyph = "\uE960";
                break;
            case FontSymbol.PenPalette:
                glyph = "\uE737";
                break;
            // DayTime and the other custom-only symbols never reach this table, because GetGlyph
            // returns them before the default branch. Any other symbol with no case throws
            // NotSupportedException, and that exception reaches the public callers.
            default:
                throw new NotSupportedException();
        }
        // On Android the family string names the font file before the # and the family after it;
        // other platforms look up the family by name. The glyph is the same on every platform.
        string item = (Device.RuntimePlatform == "Android") ? "SegMDL2.ttf#Segoe MDL2 Assets" : "Segoe MDL2 Assets";
        return new ValueTuple<string, string>(item, glyph);
    }

    /// <summary>
    /// Glyph table for Material Icons Outlined. It is used for symbols that are not custom-only on
    /// every non-UWP default and for any family name that is not recognised. The sofa variants,
    /// Yoga, CurtainSemi, ShowBcc and Repaint return the custom font directly. The rest get a
    /// platform-specific Material family string at the end.
    /// </summary>
    private static ValueTuple<string, string> GetMaterialGlyph(FontSymbol symbol)
    {
        string glyph;
        switch (symbol)
        {
            case FontSymbol.Home:
                glyph = "\uE145";
                break;
            case FontSymbol.Lamp:
                glyph = "\uE8BF";
                break;
            case FontSymbol.Shutter:
                // Shutter uses a different glyph on iOS than on other platforms. Droplet below
                // does the same, and these two are the only symbols in the class whose glyph
                // depends on the platform.
                glyph = ((Device.RuntimePlatform == "iOS") ? "\uE5E0" : "\uE5C4");
                break;
            // Every sofa variant comes from the custom font in this table, whereas the Segoe table
            // maps each of them to a Segoe glyph.
            case FontSymbol.SofaEmpty:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE90A");
            case FontSymbol.Sofa:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE90B");
            case FontSymbol.SofaArm:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE90C");
            case FontSymbol.SofaParsons:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE90D");
            case FontSymbol.SofaQueen:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE90E");
            case FontSymbol.SofaSingle:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE90F");
            case FontSymbol.SofaSingleArm:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE910");
            case FontSymbol.SofaSingleParsons:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE911");
            case FontSymbol.SofaSingleQueen:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE912");
            case FontSymbol.SofaSingleStuffed:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE913");
            case FontSymbol.SofaStuffed:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE914");
            case FontSymbol.SofaRoundStool:
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE915");
            case FontSymbol.BrightnessLow:
                glyph = "\uE7F4";
                break;
            case FontSymbol.BrightnessMedium:
                glyph = "\uE1A7";
                break;
            case FontSymbol.BrightnessHigh:
                glyph = "\uF0FF";
                break;
            case FontSymbol.Yoga:
                // Yoga leaves Material for the custom font, with a glyph that differs from the one
                // the Segoe table returns.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE916");
            case FontSymbol.Gamepad:
                glyph = "\uE412";
                break;
            case FontSymbol.Fan:
                glyph = "\uE5CD";
                break;
            case FontSymbol.Comment:
                glyph = "\uE313";
                break;
            case FontSymbol.Headphone1:
                glyph = "\uE314";
                break;
            case FontSymbol.Headphone2:
                glyph = "\uE315";
                break;
            case FontSymbol.Bed:
                glyph = "\uE316";
                break;
            case FontSymbol.Temperature:
                glyph = "\uE2BD";
                break;
            case FontSymbol.Shower:
                glyph = "\uE872";
                break;
            case FontSymbol.Star:
                glyph = "\uE0BC";
                break;
            case FontSymbol.Pressure:
                glyph = "\uE55D";
                break;
            case FontSymbol.Cake:
                glyph = "\uE019";
                break;
            case FontSymbol.Allergies:
                glyph = "\uE8DB";
                break;
            case FontSymbol.Border:
                glyph = "\uE5DB";
                break;
            case FontSymbol.Car:
                glyph = "\uE91C";
                break;
            case FontSymbol.BedSingle:
                glyph = "\uE3C9";
                break;
            case FontSymbol.BedKing:
                glyph = "\uE429";
                break;
            case FontSymbol.SwimData:
                glyph = "\uE332";
                break;
            case FontSymbol.City:
                glyph = "\uE01F";
                break;
            case FontSymbol.DisableUpdates:
                glyph = "\uE80E";
                break;
            case FontSymbol.Backlight:
                glyph = "\uE2C7";
                break;
            case FontSymbol.Stable:
                glyph = "\uE5D0";
                break;
            case FontSymbol.Droplet:
                // Second glyph that depends on the platform, chosen on iOS the same way as for
                // Shutter.
                glyph = ((Device.RuntimePlatform == "iOS") ? "\uE5E1" : "\uE5C8");
                break;
            case FontSymbol.CurtainOpen:
                glyph = "\uE338";
                break;
            case FontSymbol.Microwave:
                glyph = "\uE9E4";
                break;
            case FontSymbol.SentimentDissatisfied:
                glyph = "\uE894";
                break;
            case FontSymbol.Ac:
                glyph = "\uE87E";
                break;
            case FontSymbol.HidingInProgress:
                glyph = "\uE8FD";
                break;
            case FontSymbol.BabyChangingStation:
                glyph = "\uE889";
                break;
            case FontSymbol.RoundedCorner:
                glyph = "\uE88A";
                break;
            case FontSymbol.SlowMotion:
                glyph = "\uE02F";
                break;
            case FontSymbol.Undo:
                glyph = "\uE0F0";
                break;
            case FontSymbol.Miscellaneous:
                glyph = "\uE3E7";
                break;
            case FontSymbol.Tapas:
                glyph = "\uE8DC";
                break;
            case FontSymbol.Airplane:
                glyph = "\uE157";
                break;
            case FontSymbol.Broom:
                glyph = "\uE896";
                break;
            case FontSymbol.LineStyle:
                glyph = "\uE897";
                break;
            case FontSymbol.NewFolder:
                glyph = "\uE063";
                break;
            case FontSymbol.BrightnessKeyboard:
                glyph = "\uE5D2";
                break;
            case FontSymbol.Volume:
                glyph = "\uE029";
                break;
            case FontSymbol.ReplyAll:
                glyph = "\uE3A7";
                break;
            case FontSymbol.Stairs:
                glyph = "\uE5D4";
                break;
            case FontSymbol.Setting:
                glyph = "\uE54D";
                break;
            case FontSymbol.Clock:
                glyph = "\uE03D";
                break;
            case FontSymbol.PoweredAddress:
                glyph = "\uE3A1";
                break;
            case FontSymbol.Recycle:
                glyph = "\uE04F";
                break;
            case FontSymbol.Repair:
                glyph = "\uE044";
                break;
            case FontSymbol.Send:
                glyph = "\uE40A";
                break;
            case FontSymbol.SingleBed:
                glyph = "\uE034";
                break;
            case FontSymbol.World:
                glyph = "\uE30C";
                break;
            case FontSymbol.Dehumidifier:
                glyph = "\uE7FB";
                break;
            case FontSymbol.Camera:
                glyph = "\uE7FD";
                break;
            case FontSymbol.Bedroom:
                glyph = "\uE410";
                break;
            case FontSymbol.AppLockOpen:
                glyph = "\uE037";
                break;
            case FontSymbol.Trim:
                glyph = "\uE63C";
                break;
            case FontSymbol.CurtainClose:
                glyph = "\uE8AC";
                break;
            case FontSymbol.EventToDoLogo:
                glyph = "\uE045";
                break;
            case FontSymbol.Speakers:
                glyph = "\uE03E";
                break;
            case FontSymbol.CurtainSemi:
                // CurtainSemi comes from the custom font only in this table. CurtainOpen,
                // CurtainClose and CurtainSegment stay in Material Icons.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE917");
            case FontSymbol.Strikethrough:
                glyph = "\uE061";
                break;
            case FontSymbol.Inbox:
                glyph = "\uE5D5";
                break;
            case FontSymbol.ShowBcc:
                // ShowBcc comes from the custom font under Material but keeps a Segoe glyph in the
                // Segoe table.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE918");
            case FontSymbol.Telephone:
                glyph = "\uE040";
                break;
            case FontSymbol.OpenInNewWindow:
                glyph = "\uE041";
                break;
            case FontSymbol.Share:
                glyph = "\uE31B";
                break;
            case FontSymbol.PriorityNew:
                glyph = "\uE020";
                break;
            case FontSymbol.PressingSpeed:
                glyph = "\uE161";
                break;
            case FontSymbol.Rotate90DegreesCcw:
                glyph = "\uE3F8";
                break;
            case FontSymbol.History:
                glyph = "\uE8B8";
                break;
            case FontSymbol.LightSettingDescription:
                glyph = "\uE32A";
                break;
            case FontSymbol.WhatsApp:
                glyph = "\uE043";
                break;
            case FontSymbol.PageRight:
                glyph = "\uE41B";
                break;
            case FontSymbol.Friends:
                glyph = "\uEB3B";
                break;
            case FontSymbol.CurtainSegment:
                glyph = "\uE32D";
                break;
            case FontSymbol.Down:
                glyph = "\uE83A";
                break;
            case FontSymbol.ImportExport:
                glyph = "\uE047";
                break;
            case FontSymbol.DevUpdate:
                glyph = "\uE1DB";
                break;
            case FontSymbol.Contact:
                glyph = "\uE430";
                break;
            case FontSymbol.Volume2:
                glyph = "\uE627";
                break;
            case FontSymbol.Accept:
                glyph = "\uF076";
                break;
            case FontSymbol.Repaint:
                // Repaint, like ShowBcc, comes from the custom font only under Material.
                return new ValueTuple<string, string>(FontIcons.GetCustomFontFamily(), "\uE919");
            case FontSymbol.TestBeaker:
                glyph = "\uE049";
                break;
            case FontSymbol.MyMoviesTV:
                glyph = "\uE333";
                break;
            case FontSymbol.Dislike:
                glyph = "\uE898";
                break;
            case FontSymbol.Flag:
                glyph = "\uE5D8";
                break;
            case FontSymbol.Edit:
                glyph = "\uE1E0";
                break;
            case FontSymbol.DockRight:
                glyph = "\uE04B";
                break;
            case FontSymbol.Light:
                glyph = "\uE050";
                break;
            case FontSymbol.Manual:
                glyph = "\uE536";
                break;
            case FontSymbol.Mouse4:
                glyph = "\uE406";
                break;
            case FontSymbol.PenPalette:
                glyph = "\uE06C";
                break;
            // Unlisted symbols throw NotSupportedException, and neither TryGetFontIcon nor the
            // source builders catch it.
            default:
                throw new NotSupportedException();
        }
        string item;
        // The family string is chosen after the glyph, so one glyph value works on every platform,
        // except for Shutter and Droplet.
        string platform = Device.RuntimePlatform;
        if (platform != null)
        {
            // A null platform matches neither check and takes the bare family name at the end.
            if (platform == "Android")
            {
                // Xamarin.Forms reads the part before # as the asset file and the part after it as
                // the family inside that file. Here that family is Material Design Icons, not
                // Material Icons Outlined.
                item = "fonts/materialiconsoutlined.ttf#Material Design Icons";
                return new ValueTuple<string, string>(item, glyph);
            }
            if (platform == "WPF")
            {
                // WPF needs a resource path into the named assembly's Assets/Fonts folder,
                // followed by #family.
                item = "AlveMex.Forms.Platform.WPF;Component/Assets/Fonts/#Material Icons Outlined";
                return new ValueTuple<string, string>(item, glyph);
            }
        }
        // iOS, UWP and every other platform use the plain family name. UWP gets here only when
        // Material was requested explicitly.
        item = "Material Icons Outlined";
        return new ValueTuple<string, string>(item, glyph);
    }

    /// <summary>
    /// Builds the family string for the custom icomoon font with the same per-platform pattern as
    /// the Material family. Every custom-font pair in the tables gets its family from here.
    /// </summary>
    private static string GetCustomFontFamily()
    {
        string platform = Device.RuntimePlatform;
        string result;
        if (platform != null)
        {
            // On Android the asset file comes before the # and the family name icomoon after it.
            if (platform == "Android")
            {
                result = "fonts/icomoon.ttf#icomoon";
                return result;
            }
            // WPF uses the resource path into the Assets/Fonts folder with the family after the #.
            if (platform == "WPF")
            {
                result = "AlveMex.Forms.Platform.WPF;Component/Assets/Fonts/#icomoon";
                return result;
            }
        }
        // All other platforms, and a null platform, use the bare name.
        result = "icomoon";
        return result;
    }
}
