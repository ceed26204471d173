/*
 * Maps a FontSymbol, or its name as a string, to a pair of strings: a font family and a glyph that
 * a view can render. Each request goes through GetFontIcon. Symbols found only in the icomoon font
 * go straight to it; all others go to the Segoe MDL2 or Material table, chosen by the given
 * library or by the running platform. Those tables can fall back to icomoon for single symbols,
 * and each family string is shaped to how the running platform loads bundled fonts. The class
 * keeps no state, and every call reads Device.RuntimePlatform afresh, so an unmapped symbol makes
 * TryGetFontIcon return false but lets the NotSupportedException escape from the source builders.
 */
using AlveMex.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Device = Xamarin.Forms.Device;

namespace AlveMex.App.Icons
{
#nullable enable
    /// <summary>
    /// Resolves a FontSymbol to a font family and glyph string. The shared icomoon font is chosen
    /// per symbol, and the icon library is chosen per platform when no library is given.
    /// </summary>
    internal static class FontIconFactory
    {
        /// <summary>
        /// The icon name must match a FontSymbol member name. An unknown library name falls back to
        /// the Material glyphs rather than failing.
        /// </summary>
        public static bool TryGetFontIcon(string icon, out string? fontFamily, out string? glyph, string? library = null)
        {
            // Enum.TryParse also accepts numeric strings such as "3", and comma-separated names
            // that combine member values. A symbol with no glyph case gives false, as an unknown
            // name does.
            if (Enum.TryParse(icon, out FontSymbol symbol))
            {
                // The try covers GetFontIcon only, so only the NotSupportedException from a
                // table's default case becomes false. For example, "9999" parses as an undefined
                // FontSymbol, matches no icomoon case, reaches the chosen table's default and
                // throws, so the method returns false. This TryParse overload does not ignore
                // case, so "fan" fails where "Fan" succeeds.
                try
                {
                    (fontFamily, glyph) = GetFontIcon(symbol, library);
                    // Both out values come from one tuple, so the family always belongs to the
                    // glyph's font. This holds even when a library table hands back an icomoon
                    // glyph.
                    return true;
                }
                catch (NotSupportedException)
                {
                }
            }
            // Both out values are null on failure, so callers must check the return value
            // before using them.
            fontFamily = null;
            glyph = null;
            return false;
        }

        /// <summary>
        /// UWP ships the Segoe MDL2 Assets font with the system, so it uses that. Every other
        /// platform gets the bundled Material outlined font.
        /// </summary>
        private static string GetFontIconLibrary()
        {
            // RuntimePlatform is compared with the Device.UWP constant, so every other platform,
            // including WPF and iOS, takes the Material branch.
            if (Device.RuntimePlatform == Device.UWP)
            {
                // This string must stay equal to the Segoe case label in GetFontIcon, or the
                // default lookup on UWP would fall through to the Material glyphs without any
                // error.
                return "Segoe MDL2 Assets";
            }
            else
            {
                // This matches the Material case label in GetFontIcon. A mismatch would still land
                // on Material through that switch's default case, so it would go unnoticed.
                return "Material Icons Outlined";
            }
        }

        /// <summary>
        /// This uses the platform default library. A symbol missing from both glyph tables throws
        /// NotSupportedException.
        /// </summary>
        public static FontIconSource GetFontIconSource(FontSymbol symbol)
        {
            (string fontFamily, string glyph) = GetFontIcon(symbol);

            // Unlike TryGetFontIcon, this builder does not catch, so a caller passing an unmapped
            // symbol gets the NotSupportedException. The library is always the platform default
            // here.
            return new FontIconSource()
            {
                FontFamily = fontFamily,
                Glyph = glyph
            };
        }

        /// <summary>
        /// The font glyph lets the image show an icon while the image at the given URI is not
        /// available.
        /// </summary>
        public static PlaceholderImageSource GetPlaceholderIconSource(string uri, FontSymbol symbol)
        {
            (string fontFamily, string glyph) = GetFontIcon(symbol);

            // The glyph is resolved before the object is built, so an unmapped symbol throws
            // before any source exists. The uri is stored as given, with no check made here.
            return new PlaceholderImageSource()
            {
                Uri = uri,
                FontFamily = fontFamily,
                Glyph = glyph
            };
        }

        /// <summary>
        /// These symbols exist only in the icomoon font, so they resolve the same way whatever the
        /// library or platform.
        /// </summary>
        private static (string family, string glyph) GetFontIcon(FontSymbol symbol, string? library = null)
        {
            // Order matters: these icomoon-only symbols are matched before any library is chosen.
            // They never reach the Segoe or Material tables, whose default cases would throw for
            // them.
            switch(symbol)
            {
                case FontSymbol.FactoryVariant: return (GetIcoMoonFontFamily(), "\ue900");
                case FontSymbol.AlertCircleVariant: return (GetIcoMoonFontFamily(), "\ue901");
                case FontSymbol.AlertVariant: return (GetIcoMoonFontFamily(), "\ue902");
                case FontSymbol.AmazonVariant: return (GetIcoMoonFontFamily(), "\ue903");
                case FontSymbol.ChartBar: return (GetIcoMoonFontFamily(), "\ue904");
                case FontSymbol.ChartBarStacked: return (GetIcoMoonFontFamily(), "\ue905");
                case FontSymbol.CheckCircleVariant: return (GetIcoMoonFontFamily(), "\ue906");
                case FontSymbol.ContainerVariant: return (GetIcoMoonFontFamily(), "\ue907");
                case FontSymbol.EyeOffVariant: return (GetIcoMoonFontFamily(), "\ue908");
                case FontSymbol.EyeVariant: return (GetIcoMoonFontFamily(), "\ue909");
                case FontSymbol.FilmVariant: return (GetIcoMoonFontFamily(), "\ue91a");
                case FontSymbol.HeadPlusVariant: return (GetIcoMoonFontFamily(), "\ue91b");
                case FontSymbol.LinkVariant: return (GetIcoMoonFontFamily(), "\ue91c");
                case FontSymbol.LinkVariantOff: return (GetIcoMoonFontFamily(), "\ue91d");
                case FontSymbol.MonitorVariant: return (GetIcoMoonFontFamily(), "\ue924");
                case FontSymbol.OrderNumericDescending: return (GetIcoMoonFontFamily(), "\ue925");
                case FontSymbol.ReorderVerticalVariant: return (GetIcoMoonFontFamily(), "\ue926");
                case FontSymbol.TelevisionUp: return (GetIcoMoonFontFamily(), "\ue928");
                case FontSymbol.FilmRemoveVariant: return (GetIcoMoonFontFamily(), "\ue929");
                case FontSymbol.ClapboardVariant: return (GetIcoMoonFontFamily(), "\ue92a");
                case FontSymbol.Video_BoxVariant: return (GetIcoMoonFontFamily(), "\ue927");
                // This case takes its glyph from the IcoMoonIcons constant instead of a literal,
                // so its value is set wherever that constant is defined.
                case FontSymbol.TheAlveMex: return (GetIcoMoonFontFamily(), IcoMoonIcons.TheAlveMex);
                default:
                    {
                        // A null library means the platform default. An explicit library lets one
                        // platform render the other library's glyphs.
                        library ??= GetFontIconLibrary();
                        // A C# string switch matches exactly and is case-sensitive. For example,
                        // "segoe mdl2 assets" does not hit the Segoe label and gets the Material
                        // glyphs.
                        switch (library)
                        {
                            case "Segoe MDL2 Assets":
                                return GetSegoeFontIcon(symbol);
                            case "Material Icons Outlined":
                                return GetMaterialFontIcon(symbol);
                            // Any unrecognised library name gets the Material glyphs.
                            default:
                                return GetMaterialFontIcon(symbol);
                        }
                    }
            }
        }

        /// <summary>
        /// A few symbols have no matching Segoe glyph and return an icomoon glyph instead. Those
        /// returns skip the Android path adjustment below.
        /// </summary>
        private static (string family, string glyph) GetSegoeFontIcon(FontSymbol symbol)
        {
            // Every case that breaks assigns glyph and then reaches the family choice after the
            // switch. The cases that return build their whole tuple themselves.
            string glyph;
            switch (symbol)
            {
                case FontSymbol.Add: glyph = "\ue710"; break;
                case FontSymbol.Antenna: glyph = "\ue704"; break;
                case FontSymbol.ArrowLeft: glyph = "\ue72b"; break;
                case FontSymbol.Battery: glyph = "\uf5fc"; break;
                case FontSymbol.Battery0: glyph = "\uf5f2"; break;
                case FontSymbol.Battery1: glyph = "\uf5f3"; break;
                case FontSymbol.Battery2: glyph = "\uf5f4"; break;
                case FontSymbol.Battery3: glyph = "\uf5f5"; break;
                case FontSymbol.Battery4: glyph = "\uf5f6"; break;
                case FontSymbol.Battery5: glyph = "\uf5f7"; break;
                case FontSymbol.Battery6: glyph = "\uf5f8"; break;
                case FontSymbol.Battery7: glyph = "\uf5f9"; break;
                case FontSymbol.Battery8: glyph = "\uf5fa"; break;
                case FontSymbol.Battery9: glyph = "\uf5fb"; break;
                case FontSymbol.BatteryUnknown: glyph = "\uf608"; break;
                case FontSymbol.Bell: glyph = "\uea8f"; break;
                case FontSymbol.Bluetooth: glyph = "\ue702"; break;
                case FontSymbol.Brightness: glyph = "\uea99"; break;
                // The icomoon-backed cases in this table are Bulb, Fan, FullScreen, Plug, Radio
                // and Snowflake. Their family still follows the platform, because
                // GetIcoMoonFontFamily shapes it.
                case FontSymbol.Bulb: return (GetIcoMoonFontFamily(), "\ue91e");
                case FontSymbol.Camera: glyph = "\ue722"; break;
                case FontSymbol.Close: glyph = "\ue711"; break;
                case FontSymbol.ChevronDown: glyph = "\ue70d"; break;
                case FontSymbol.ChevronLeft: glyph = "\ue76b"; break;
                case FontSymbol.ChevronRight: glyph = "\ue76c"; break;
                case FontSymbol.ChevronUp: glyph = "\ue70e"; break;
                case FontSymbol.Cloud: glyph = "\ue753"; break;
                case FontSymbol.Delete: glyph = "\ue74d"; break;
                case FontSymbol.Dialpad: glyph = "\ue75f"; break;
                case FontSymbol.Directions: glyph = "\uebe6"; break;
                case FontSymbol.Disc: glyph = "\ue958"; break;
                case FontSymbol.Dislike: glyph = "\ue8e0"; break;
                case FontSymbol.Down: glyph = "\ue74b"; break;
                case FontSymbol.Drop: glyph = "\ueb42"; break;
                case FontSymbol.Edit: glyph = "\ue70f"; break;
                case FontSymbol.Equalizer: glyph = "\ue9e9"; break;
                case FontSymbol.Fan: return (GetIcoMoonFontFamily(), "\ue91f");
                case FontSymbol.FastForward: glyph = "\ueb9d"; break;
                case FontSymbol.Fire: glyph = "\uecad"; break;
                case FontSymbol.Folder: glyph = "\uf12b"; break;
                case FontSymbol.Forward: glyph = "\ue72a"; break;
                case FontSymbol.FullScreen: return (GetIcoMoonFontFamily(), "\ue920");
                case FontSymbol.Games: glyph = "\ue7fc"; break;
                case FontSymbol.Garage: glyph = "\uec4a"; break;
                case FontSymbol.Globe: glyph = "\ue774"; break;
                case FontSymbol.Heart: glyph = "\ueb51"; break;
                case FontSymbol.Help: glyph = "\ue9ce"; break;
                case FontSymbol.History: glyph = "\ue81c"; break;
                case FontSymbol.Home: glyph = "\ue80f"; break;
                case FontSymbol.Library: glyph = "\ue8f1"; break;
                case FontSymbol.Lightbulb: glyph = "\uea80"; break;
                case FontSymbol.Lightning: glyph = "\ue945"; break;
                case FontSymbol.Like: glyph = "\ue8e1"; break;
                case FontSymbol.Link: glyph = "\ue71b"; break;
                case FontSymbol.List: glyph = "\uea37"; break;
                case FontSymbol.Lock: glyph = "\ue72e"; break;
                case FontSymbol.Media: glyph = "\uea69"; break;
                case FontSymbol.Menu: glyph = "\ue700"; break;
                case FontSymbol.Microphone: glyph = "\ue720"; break;
                case FontSymbol.Moon: glyph = "\ue708"; break;
                case FontSymbol.More: glyph = "\ue712"; break;
                case FontSymbol.Movie: glyph = "\ue8b2"; break;
                case FontSymbol.MusicList: glyph = "\ue90b"; break;
                case FontSymbol.MusicNote: glyph = "\uec4f"; break;
                case FontSymbol.Mute: glyph = "\ue74f"; break;
                case FontSymbol.Next: glyph = "\ue893"; break;
                case FontSymbol.Palette: glyph = "\ue790"; break;
                case FontSymbol.Pause: glyph = "\ue769"; break;
                // A tablet is shown as the device (PC) glyph.
                case FontSymbol.TabletDevice:
                case FontSymbol.PC: glyph = "\uec4e"; break;
                case FontSymbol.Play: glyph = "\ue768"; break;
                case FontSymbol.People: glyph = "\ue716"; break;
                case FontSymbol.Person: glyph = "\ue77b"; break;
                case FontSymbol.Photo: glyph = "\ueb9f"; break;
                case FontSymbol.Plug: return (GetIcoMoonFontFamily(), "\ue921");
                case FontSymbol.Power: glyph = "\ue7e8"; break;
                case FontSymbol.Previous: glyph = "\ue892"; break;
                case FontSymbol.Radio: return (GetIcoMoonFontFamily(), "\ue922");
                case FontSymbol.Receiver: glyph = "\ue967"; break;
                case FontSymbol.Record: glyph = "\ue7c8"; break;
                case FontSymbol.Refresh: glyph = "\ue72c"; break;
                case FontSymbol.Remote: glyph = "\ue951"; break;
                case FontSymbol.Repeat: glyph = "\ue8ee"; break;
                case FontSymbol.RepeatOne: glyph = "\ue8ed"; break;
                case FontSymbol.Return: glyph = "\ue751"; break;
                case FontSymbol.Rewind: glyph = "\ueb9e"; break;
                case FontSymbol.Save: glyph = "\ue74e"; break;
                case FontSymbol.Scene: glyph = "\ue957"; break;
                case FontSymbol.Settings: glyph = "\ue713"; break;
                case FontSymbol.Shield: glyph = "\uea18"; break;
                case FontSymbol.Shuffle: glyph = "\ue8b1"; break;
                case FontSymbol.Slideshow: glyph = "\ue786"; break;
                case FontSymbol.Snowflake: return (GetIcoMoonFontFamily(), "\ue923");
                case FontSymbol.Speaker: glyph = "\ue7f5"; break;
                case FontSymbol.Star: glyph = "\ue734"; break;
                case FontSymbol.Stop: glyph = "\ue71a"; break;
                case FontSymbol.Storage: glyph = "\ueda2"; break;
                case FontSymbol.Sun: glyph = "\ue706"; break;
                case FontSymbol.Sync: glyph = "\ue895"; break;
                case FontSymbol.Thermostat: glyph = "\ue9ca"; break;
                case FontSymbol.Toggle: glyph = "\uec12"; break;
                case FontSymbol.Tuner: glyph = "\ue93c"; break;
                case FontSymbol.TV: glyph = "\ue7f4"; break;
                case FontSymbol.Unlock: glyph = "\ue785"; break;
                case FontSymbol.Up: glyph = "\ue74a"; break;
                case FontSymbol.USB: glyph = "\ue88e"; break;
                case FontSymbol.Video: glyph = "\ue714"; break;
                case FontSymbol.Volume: glyph = "\ue767"; break;
                case FontSymbol.Walk: glyph = "\ue726"; break;
                case FontSymbol.Water: glyph = "\ue960"; break;
                case FontSymbol.Web: glyph = "\ue737"; break;
                // The same string appears above as the icomoon Plug glyph, but here it is paired
                // with the Segoe family. A glyph string identifies an icon only together with its
                // family.
                case FontSymbol.WindowMinimize: glyph = "\ue921"; break;
                // Thrown for any symbol without a Segoe or icomoon mapping, including symbols
                // handled only in the first switch.
                default: throw new NotSupportedException();
            }
            // On Android the font is loaded from a bundled file, so the family must name the file
            // and the font inside it as "file#family".
            if (Device.RuntimePlatform == Device.Android)
            {
                // The Segoe glyph strings are the same on every platform; only the family string
                // differs. This Android form is also used when Android asks for the Segoe library
                // explicitly.
                return ("SegMDL2.ttf#Segoe MDL2 Assets", glyph);
            }
            // UWP gets the bare system family name here, as does any non-Android platform that
            // passes "Segoe MDL2 Assets" as the library.
            return ("Segoe MDL2 Assets", glyph);
        }

        /// <summary>
        /// Symbols Material lacks, such as the battery levels, are taken from icomoon. The
        /// platform-specific family strings below apply only to the Material glyphs.
        /// </summary>
        private static (string family, string glyph) GetMaterialFontIcon(FontSymbol symbol)
        {
            // As in the Segoe table, breaking cases fill glyph and fall through to the platform
            // family switch, while returning cases carry their own icomoon family.
            string glyph;
            switch (symbol)
            {
                case FontSymbol.Add: glyph = "\ue145"; break;
                case FontSymbol.Antenna: glyph = "\ue8bf"; break;
                // iOS uses a different back-arrow glyph from Android and the other platforms, and
                // the same split applies to Forward.
                case FontSymbol.ArrowLeft: glyph = Device.RuntimePlatform == Device.iOS ? "\ue5e0" : "\ue5c4"; break;
                case FontSymbol.Battery: return (GetIcoMoonFontFamily(), "\ue90a");
                case FontSymbol.Battery0: return (GetIcoMoonFontFamily(), "\ue90b");
                case FontSymbol.Battery1: return (GetIcoMoonFontFamily(), "\ue90c");
                case FontSymbol.Battery2: return (GetIcoMoonFontFamily(), "\ue90d");
                case FontSymbol.Battery3: return (GetIcoMoonFontFamily(), "\ue90e");
                case FontSymbol.Battery4: return (GetIcoMoonFontFamily(), "\ue90f");
                case FontSymbol.Battery5: return (GetIcoMoonFontFamily(), "\ue910");
                case FontSymbol.Battery6: return (GetIcoMoonFontFamily(), "\ue911");
                case FontSymbol.Battery7: return (GetIcoMoonFontFamily(), "\ue912");
                case FontSymbol.Battery8: return (GetIcoMoonFontFamily(), "\ue913");
                case FontSymbol.Battery9: return (GetIcoMoonFontFamily(), "\ue914");
                case FontSymbol.BatteryUnknown: return (GetIcoMoonFontFamily(), "\ue915");
                case FontSymbol.Bell: glyph = "\ue7f4"; break;
                case FontSymbol.Bluetooth: glyph = "\ue1a7"; break;
                case FontSymbol.Brightness: glyph = "\uf0ff"; break;
                // This table sends Bulb, Receiver, Remote and Toggle to icomoon, but gives Fan,
                // Plug, Radio, Snowflake and FullScreen Material glyphs. Bulb's icomoon glyph
                // differs from the one in the Segoe table, so the icon shown depends on which
                // table the library picks.
                case FontSymbol.Bulb: return (GetIcoMoonFontFamily(), "\ue916");
                case FontSymbol.Camera: glyph = "\ue412"; break;
                case FontSymbol.Close: glyph = "\ue5cd"; break;
                case FontSymbol.ChevronDown: glyph = "\ue313"; break;
                case FontSymbol.ChevronLeft: glyph = "\ue314"; break;
                case FontSymbol.ChevronRight: glyph = "\ue315"; break;
                case FontSymbol.ChevronUp: glyph = "\ue316"; break;
                case FontSymbol.Cloud: glyph = "\ue2bd"; break;
                case FontSymbol.Delete: glyph = "\ue872"; break;
                case FontSymbol.Dialpad: glyph = "\ue0bc"; break;
                case FontSymbol.Directions: glyph = "\ue55d"; break;
                case FontSymbol.Disc: glyph = "\ue019"; break;
                case FontSymbol.Dislike: glyph = "\ue8db"; break;
                case FontSymbol.Down: glyph = "\ue5db"; break;
                case FontSymbol.Drop: glyph = "\ue91c"; break;
                case FontSymbol.Edit: glyph = "\ue3c9"; break;
                case FontSymbol.Equalizer: glyph = "\ue429"; break;
                case FontSymbol.Fan: glyph = "\ue332"; break;
                case FontSymbol.FastForward: glyph = "\ue01f"; break;
                case FontSymbol.Fire: glyph = "\ue80e"; break;
                case FontSymbol.Folder: glyph = "\ue2c7"; break;
                case FontSymbol.FullScreen: glyph = "\ue5d0"; break;
                case FontSymbol.Forward: glyph = Device.RuntimePlatform == Device.iOS ? "\ue5e1" : "\ue5c8"; break;
                case FontSymbol.Games: glyph = "\ue338"; break;
                case FontSymbol.Garage: glyph = "\ue9e4"; break;
                case FontSymbol.Globe: glyph = "\ue894"; break;
                case FontSymbol.Heart: glyph = "\ue87e"; break;
                case FontSymbol.Help: glyph = "\ue8fd"; break;
                case FontSymbol.History: glyph = "\ue889"; break;
                case FontSymbol.Home: glyph = "\ue88a"; break;
                case FontSymbol.Library: glyph = "\ue02f"; break;
                case FontSymbol.Lightbulb: glyph = "\ue0f0"; break;
                case FontSymbol.Lightning: glyph = "\ue3e7"; break;
                case FontSymbol.Like: glyph = "\ue8dc"; break;
                case FontSymbol.Link: glyph = "\ue157"; break;
                case FontSymbol.List: glyph = "\ue896"; break;
                case FontSymbol.Lock: glyph = "\ue897"; break;
                case FontSymbol.Media: glyph = "\ue063"; break;
                case FontSymbol.Menu: glyph = "\ue5d2"; break;
                case FontSymbol.Microphone: glyph = "\ue029"; break;
                case FontSymbol.Moon: glyph = "\ue3a7"; break;
                case FontSymbol.More: glyph = "\ue5d4"; break;
                case FontSymbol.Movie: glyph = "\ue54d"; break;
                case FontSymbol.MusicList: glyph = "\ue03d"; break;
                case FontSymbol.MusicNote: glyph = "\ue3a1"; break;
                case FontSymbol.Mute: glyph = "\ue04f"; break;
                case FontSymbol.Next: glyph = "\ue044"; break;
                case FontSymbol.Palette: glyph = "\ue40a"; break;
                case FontSymbol.Pause: glyph = "\ue034"; break;
                // TabletDevice falls through to the PC glyph, as it does in the Segoe table.
                case FontSymbol.TabletDevice:
                case FontSymbol.PC: glyph = "\ue30c"; break;
                case FontSymbol.People: glyph = "\ue7fb"; break;
                case FontSymbol.Person: glyph = "\ue7fd"; break;
                case FontSymbol.Photo: glyph = "\ue410"; break;
                case FontSymbol.Play: glyph = "\ue037"; break;
                case FontSymbol.Plug: glyph = "\ue63c"; break;
                case FontSymbol.Power: glyph = "\ue8ac"; break;
                case FontSymbol.Previous: glyph = "\ue045"; break;
                case FontSymbol.Radio: glyph = "\ue03e"; break;
                case FontSymbol.Receiver: return (GetIcoMoonFontFamily(), "\ue917");
                case FontSymbol.Record: glyph = "\ue061"; break;
                case FontSymbol.Refresh: glyph = "\ue5d5"; break;
                case FontSymbol.Remote: return (GetIcoMoonFontFamily(), "\ue918");
                case FontSymbol.Repeat: glyph = "\ue040"; break;
                case FontSymbol.RepeatOne: glyph = "\ue041"; break;
                case FontSymbol.Return: glyph = "\ue31b"; break;
                case FontSymbol.Rewind: glyph = "\ue020"; break;
                case FontSymbol.Save: glyph = "\ue161"; break;
                case FontSymbol.Scene: glyph = "\ue3f8"; break;
                case FontSymbol.Settings: glyph = "\ue8b8"; break;
                case FontSymbol.Shield: glyph = "\ue32a"; break;
                case FontSymbol.Shuffle: glyph = "\ue043"; break;
                case FontSymbol.Slideshow: glyph = "\ue41b"; break;
                case FontSymbol.Snowflake: glyph = "\ueb3b"; break;
                case FontSymbol.Speaker: glyph = "\ue32d"; break;
                case FontSymbol.Star: glyph = "\ue83a"; break;
                case FontSymbol.Stop: glyph = "\ue047"; break;
                case FontSymbol.Storage: glyph = "\ue1db"; break;
                case FontSymbol.Sun: glyph = "\ue430"; break;
                case FontSymbol.Sync: glyph = "\ue627"; break;
                case FontSymbol.Thermostat: glyph = "\uf076"; break;
                case FontSymbol.Toggle: return (GetIcoMoonFontFamily(), "\ue919");
                case FontSymbol.Tuner: glyph = "\ue049"; break;
                case FontSymbol.TV: glyph = "\ue333"; break;
                case FontSymbol.Unlock: glyph = "\ue898"; break;
                case FontSymbol.Up: glyph = "\ue5d8"; break;
                case FontSymbol.USB: glyph = "\ue1e0"; break;
                case FontSymbol.Video: glyph = "\ue04b"; break;
                case FontSymbol.Volume: glyph = "\ue050"; break;
                case FontSymbol.Walk: glyph = "\ue536"; break;
                case FontSymbol.Water: glyph = "\ue406"; break;
                case FontSymbol.Web: glyph = "\ue06c"; break;
                case FontSymbol.WindowMinimize: glyph = "\ue931"; break;
                // This keeps the same contract as the Segoe table: an unmapped symbol throws
                // NotSupportedException. TryGetFontIcon turns that into false, and the source
                // builders let it through.
                default: throw new NotSupportedException();
            }
            // Each platform finds the bundled font differently. Android uses an asset path plus
            // "#family", and WPF uses a pack-style resource path inside the WPF platform assembly.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    // The name after "#" must match the family name stored inside the font file,
                    // which is not the same as the name used on the other platforms.
                    return ("fonts/materialiconsoutlined.ttf#Material Design Icons", glyph);
                // The prefix names the assembly that holds the font. GetIcoMoonFontFamily uses the
                // same prefix, so both strings must change together if the fonts move.
                case Device.WPF:
                    return ("AlveMex.Forms.Platform.WPF;Component/Assets/Fonts/#Material Icons Outlined", glyph);
                default:
                    // iOS, UWP and unlisted platforms use the plain family name. On UWP this
                    // branch runs only when Material is asked for explicitly, because UWP's
                    // default library is Segoe.
                    return ("Material Icons Outlined", glyph);
            }
        }

        /// <summary>
        /// The icomoon family name is resolved per platform in the same way as the Material one, so
        /// every glyph above loads from the right bundled file.
        /// </summary>
        private static string GetIcoMoonFontFamily()
        {
            // This is called for each icomoon result, so the family follows the running platform.
            // For example, an icomoon fallback from the Segoe table on Android gets
            // "fonts/icomoon.ttf#icomoon", not the "SegMDL2.ttf#" form.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return "fonts/icomoon.ttf#icomoon";
                case Device.WPF:
                    return "AlveMex.Forms.Platform.WPF;Component/Assets/Fonts/#icomoon";
                default:
                    // Platforms other than Android and WPF, including iOS and UWP, get the bare
                    // family name with no file or resource path.
                    return "icomoon";
            }
        }
    }
}
