/*
 * Translates a listening-mode code, given as a string, into a display name for that mode, and
 * returns null when the code is not recognised. The single static method is a pure lookup with no
 * shared state, so it can be called from anywhere in any order. The boolean flags change only the
 * wording of certain entries, not which codes are accepted.
 */
using Jint.Native;
using Jint.Runtime.Environments;
using System;

namespace AlveMex.Communication
{
    static class IscpListeningMode
    {
        /// <summary>
        /// Matching is an exact, case-sensitive comparison against two-character uppercase
        /// hexadecimal strings, so "0a" or " 0A" falls through to the default and yields null.
        /// hasGame alters codes 03, 05, 06 and 0E, and dtsX alters 82, 85, 8A and 8C.
        /// </summary>
        public static string GetModeName(string code, bool dolbyAtmos, bool dtsX, bool hasGame)
        {
            var isPlII = false;
            // dolbyOrPro is the prefix spliced into the interpolated names below. For example,
            // code "81" gives "PLII Music" and "A2" gives "PLII Game + Audyssey DSX".
            var dolbyOrPro = "PLII";
            switch (code)
            {
                case "00":
                    return "Stereo";
                case "01":
                    return "Direct";
                case "02":
                    return "Surround";
                case "03":
                    // For example, GetModeName("03", false, false, true) returns "Game-RPG", while
                    // the same code with hasGame false returns "Film".
                    return hasGame ? "Game-RPG" : "Film";
                case "04":
                    return "THX";
                case "05":
                    return hasGame ? "Game-Action" : "Action";
                case "06":
                    return hasGame ? "Game-Rock" : "Musical";
                case "07":
                    return "Mono Movie";
                case "08":
                    return "Orchestra";
                case "09":
                    return "Unplugged";
                case "0A":
                    return "Studio-Mix";
                case "0B":
                    return "TV Logic";
                case "0C":
                    return "All Ch Stereo";
                case "0D":
                    return "Theater-Dimensional";
                case "0E":
                    return hasGame ? "Game-Sports" : "Enhanced 7/Enhance";
                case "0F":
                    return "Mono";
                case "11":
                    return "Pure Audio";
                case "12":
                    return "Multiplex";
                case "13":
                    return "Full Mono";
                case "14":
                    return "Dolby Virtual";
                case "15":
                    return "DTS Surround Sensation";
                case "16":
                    return "Audyssey DSX";
                case "1F":
                    return "Whole House Mode";
                case "23":
                    return "Stage";
                // Several names repeat across codes: "25" returns "Action" just as "05" does when
                // hasGame is false, so a name cannot be turned back into a unique code.
                case "25":
                    return "Action";
                case "26":
                    return "Music";
                case "2E":
                    return "Sports";

                // Codes from 40 upward cover decoder and THX-combined modes. The gap between 2E
                // and 40 has no entries, so those codes return null.
                case "40":
                    return "Straight Decode*1";
                case "41":
                    return "Dolby EX*2";
                case "42":
                    return "THX Cinema";
                case "43":
                    return "THX Surround EX";
                case "44":
                    return "THX Music";
                case "45":
                    return "THX Games";
                case "50":
                    return "THX U2/S2/I/S Cinema/Cinema2";
                case "51":
                    return "THX MusicMode,THX U2/S2/I/S Music";
                case "52":
                    return "THX Games Mode,THX U2/S2/I/S Games";
                case "80":
                    return isPlII == false ? "Dolby Surround" : dolbyOrPro + " Movie";
                case "81":
                    return $"{dolbyOrPro} Music";
                case "82":
                    // With dtsX true, "82" reports "DTS Neural:X"; with it false, the same code
                    // reports "Neo:6 Cinema". The THX variants 85, 8A and 8C follow the same
                    // split.
                    return dtsX ? "DTS Neural:X" : "Neo:6 Cinema";
                case "83":
                    return "Neo:6 Music";
                case "84":
                    return isPlII == false ? "Dolby Surround THX Cinema" : $"{dolbyOrPro} THX Cinema";
                case "85":
                    return dtsX ? "DTS Neural:X THX Cinema" : "Neo:6 THX Cinema";
                case "86":
                    return $"{dolbyOrPro} Game";
                case "87":
                    return "Neural Surr*3";
                case "88":
                    return "Neural THX/Neural Surround";
                case "89":
                    return isPlII == false ? "Dolby Surround THX Games" : dolbyOrPro + " THX Games";
                case "8A":
                    return dtsX ? "DTS Neural:X THX Games" : "Neo:6 THX Games";
                case "8B":
                    return isPlII == false ? "Dolby Surround THX Music" : $"{dolbyOrPro} THX Music";
                case "8C":
                    return dtsX ? "DTS Neural:X THX Music" : "Neo:6 THX Music";
                case "8D":
                    return "Neural THX Cinema";
                case "8E":
                    return "Neural THX Music";
                case "8F":
                    return "Neural THX Games";
                case "90":
                    return "PLIIz Height";
                case "91":
                    return "Neo:6 Cinema DTS Surround Sensation";
                case "92":
                    return "Neo:6 Music DTS Surround Sensation";
                case "93":
                    return "Neural Digital Music";
                case "94":
                    return "PLIIz Height + THX Cinema";
                case "95":
                    return "PLIIz Height + THX Music";
                case "96":
                    return "PLIIz Height + THX Games";
                case "97":
                    return "PLIIz Height + THX U2/S2 Cinema";
                case "98":
                    return "PLIIz Height + THX U2/S2 Music";
                case "99":
                    return "PLIIz Height + THX U2/S2 Games";
                case "9A":
                    return "Neo:X Game";

                // The A0 to A7 range pairs a surround decoder with Audyssey DSX. The first three
                // entries take the same dolbyOrPro prefix as 81 and 86.
                case "A0":
                    return $"{dolbyOrPro} Movie + Audyssey DSX";
                case "A1":
                    return $"{dolbyOrPro} Music + Audyssey DSX";
                case "A2":
                    return $"{dolbyOrPro} Game + Audyssey DSX";
                case "A3":
                    return "Neo:6 Cinema + Audyssey DSX";
                case "A4":
                    return "Neo:6 Music + Audyssey DSX";
                case "A5":
                    return "Neural Surround + Audyssey DSX";
                case "A6":
                    return "Neural Digital Music + Audyssey DSX";
                case "A7":
                    return "Dolby EX + Audyssey DSX";

                // FF is the only code above A7 that is recognised. Anything else, including a null
                // code, reaches the default and returns null rather than throwing.
                case "FF":
                    return "Auto Surround";
                default:
                    return null;
            }
        }
    }
}
