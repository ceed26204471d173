/*
 * Builds the XML request bodies for commands sent to the receiver, each wrapped in a YAMAHA_AV
 * root element. GET queries put the placeholder text GetParam inside the element being asked for,
 * and PUT commands put the new value there instead. Every method is a pure string builder: nothing
 * is sent here and there is no shared state, so calls can be made in any order. Arguments are
 * spliced in as given, with no XML escaping, so a zone or level must already be a valid element
 * name and a value must be valid element text. Several methods take a v2 flag that switches to a
 * different element layout.
 */
using System;

internal static class YamahaCommands
{
    /// <summary>
    /// The Main_Zone path is fixed here, unlike the other GET builders, which take the zone as an
    /// argument.
    /// </summary>
    internal static string GetInputSelection()
    {
        return "<YAMAHA_AV cmd=\"GET\"><Main_Zone><Input><Input_Sel_Item>GetParam</Input_Sel_Item></Input></Main_Zone></YAMAHA_AV>";
    }

    /// <summary>
    /// The zone fills {0} twice, as both the opening and the closing tag. For example, "Main_Zone"
    /// yields &lt;Main_Zone&gt;&lt;List_Info&gt;GetParam&lt;/List_Info&gt;&lt;/Main_Zone&gt;.
    /// </summary>
    internal static string GetListInfo(string zone)
    {
        return string.Format("<YAMAHA_AV cmd=\"GET\"><{0}><List_Info>GetParam</List_Info></{0}></YAMAHA_AV>", zone);
    }

    internal static string GetPlayInfo(string zone)
    {
        return string.Format("<YAMAHA_AV cmd=\"GET\"><{0}><Play_Info>GetParam</Play_Info></{0}></YAMAHA_AV>", zone);
    }

    internal static string GetPresetInfo(string zone)
    {
        return string.Format("<YAMAHA_AV cmd=\"GET\"><{0}><Play_Control><Preset><Preset_Sel_Item>GetParam</Preset_Sel_Item></Preset></Play_Control></{0}></YAMAHA_AV>", zone);
    }

    internal static string GetBasicStatus(string zone)
    {
        return string.Format("<YAMAHA_AV cmd=\"GET\"><{0}><Basic_Status>GetParam</Basic_Status></{0}></YAMAHA_AV>", zone);
    }

    internal static string GetConfig(string zone)
    {
        return string.Format("<YAMAHA_AV cmd=\"GET\"><{0}><Config>GetParam</Config></{0}></YAMAHA_AV>", zone);
    }

    /// <summary>
    /// This query takes no zone because the unit description sits under System.
    /// </summary>
    internal static string GetUnitDescription()
    {
        return "<YAMAHA_AV cmd=\"GET\"><System><Unit_Desc>GetParam</Unit_Desc></System></YAMAHA_AV>";
    }

    /// <summary>
    /// The level argument becomes an element name inside Output, and value becomes that element's
    /// text. For example, ("A", "On") yields &lt;Output&gt;&lt;A&gt;On&lt;/A&gt;&lt;/Output&gt;.
    /// </summary>
    internal static string SetHdmiOutput(string level, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><System><Sound_Video><HDMI><Output><{0}>{1}</{0}></Output></HDMI></Sound_Video></System></YAMAHA_AV>", level, value);
    }

    /// <summary>
    /// The element name starts with an underscore because an XML name cannot begin with a digit.
    /// </summary>
    internal static string Set3DCinemaDsp(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Surround><_3D_Cinema_DSP>{0}</_3D_Cinema_DSP></Surround></Main_Zone></YAMAHA_AV>", value);
    }

    internal static string SetAdaptiveDrc(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Sound_Video><Adaptive_DRC>{0}</Adaptive_DRC></Sound_Video></Main_Zone></YAMAHA_AV>", value);
    }

    internal static string SetDialogueLevel(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Sound_Video><Dialogue_Adjust><Dialogue_Lvl>{0}</Dialogue_Lvl></Dialogue_Adjust></Sound_Video></Main_Zone></YAMAHA_AV>", value);
    }

    internal static string SetDialogueLift(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Sound_Video><Dialogue_Adjust><Dialogue_Lift>{0}</Dialogue_Lift></Dialogue_Adjust></Sound_Video></Main_Zone></YAMAHA_AV>", value);
    }

    internal static string SetEnhancer(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Surround><Program_Sel><Current><Enhancer>{0}</Enhancer></Current></Program_Sel></Surround></Main_Zone></YAMAHA_AV>", value);
    }

    internal static string SetExtraBass(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Sound_Video><Extra_Bass>{0}</Extra_Bass></Sound_Video></Main_Zone></YAMAHA_AV>", value);
    }

    internal static string SetPureDirect(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Sound_Video><Pure_Direct><Mode>{0}</Mode></Pure_Direct></Sound_Video></Main_Zone></YAMAHA_AV>", value);
    }

    /// <summary>
    /// Exp and Unit are fixed in the template, so only Val changes from call to call. Bass and
    /// Treble use the same fixed pair.
    /// </summary>
    internal static string SetSubwooferTrim(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Volume><Subwoofer_Trim><Val>{0}</Val><Exp>1</Exp><Unit>dB</Unit></Subwoofer_Trim></Volume></Main_Zone></YAMAHA_AV>", value);
    }

    /// <summary>
    /// With v2, the request uses the shorter Surr/Pgm_Sel/Pgm path, which has no Current wrapper.
    /// Without v2, it uses Surround/Program_Sel/Current/Sound_Program.
    /// </summary>
    internal static string SetSoundProgram(string value, bool v2)
    {
        if (v2)
        {
            return "<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Surr><Pgm_Sel><Pgm>" + value + "</Pgm></Pgm_Sel></Surr></Main_Zone></YAMAHA_AV>";
        }

        return "<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Surround><Program_Sel><Current><Sound_Program>" + value + "</Sound_Program></Current></Program_Sel></Surround></Main_Zone></YAMAHA_AV>";
    }

    /// <summary>
    /// This follows the same v2 split as SetSoundProgram, but Straight sits directly under Pgm_Sel
    /// in the v2 layout.
    /// </summary>
    internal static string SetStraight(string value, bool v2)
    {
        if (v2)
        {
            return "<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Surr><Pgm_Sel><Straight>" + value + "</Straight></Pgm_Sel></Surr></Main_Zone></YAMAHA_AV>";
        }

        return "<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Surround><Program_Sel><Current><Straight>" + value + "</Straight></Current></Program_Sel></Surround></Main_Zone></YAMAHA_AV>";
    }

    internal static string SetYpaoVolume(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Sound_Video><YPAO_Volume>{0}</YPAO_Volume></Sound_Video></Main_Zone></YAMAHA_AV>", value);
    }

    internal static string SetPlaybackFeedback(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Feedback>{1}</Feedback></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// No value is taken from the caller; the cursor text is chosen only by the flag: "Left" when
    /// v2 is true, "Return" otherwise.
    /// </summary>
    internal static string SetListCursor(string zone, bool v2)
    {
        var cmd = v2 ? "Left" : "Return";

        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><List_Control><Cursor>{1}</Cursor></List_Control></{0}></YAMAHA_AV>", zone, cmd);
    }

    /// <summary>
    /// The value is prefixed with "Line_", so "3" is sent as Line_3.
    /// </summary>
    internal static string SetDirectSelect(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><List_Control><Direct_Sel>Line_{1}</Direct_Sel></List_Control></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetListPage(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><List_Control><Page>{1}</Page></List_Control></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetJumpLine(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><List_Control><Jump_Line>{1}</Jump_Line></List_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// The v2 flag picks the element name, which fills {2}, and action fills {1}. For example, zone
    /// "Main_Zone", action "Stop" and v2 false give
    /// &lt;Play_Control&gt;&lt;Playback&gt;Stop&lt;/Playback&gt;&lt;/Play_Control&gt;.
    /// </summary>
    internal static string SetPlayback(string zone, string action, bool v2)
    {
        var cmd = v2 ? "Play" : "Playback";

        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><{2}>{1}</{2}></Play_Control></{0}></YAMAHA_AV>", zone, action, cmd);
    }

    internal static string SetSkip(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Skip>{1}</Skip></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// The rewrite only happens when v2 is true and the value is exactly "One", which becomes
    /// "Single". The comparison is case-sensitive, so "one" and every other value pass through
    /// unchanged.
    /// </summary>
    internal static string SetRepeat(string zone, string value, bool v2)
    {
        if (v2 && value == "One")
        {
            value = "Single";
        }

        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Play_Mode><Repeat>{1}</Repeat></Play_Mode></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetShuffle(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Play_Mode><Shuffle>{1}</Shuffle></Play_Mode></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// The party-mode builders all target System and take no zone.
    /// </summary>
    internal static string SetPartyMode(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><System><Party_Mode><Mode>{0}</Mode></Party_Mode></System></YAMAHA_AV>", value);
    }

    internal static string SetPartyMute(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><System><Party_Mode><Volume><Mute>{0}</Mute></Volume></Party_Mode></System></YAMAHA_AV>", value);
    }

    internal static string SetPartyVolume(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><System><Party_Mode><Volume><Lvl>{0}</Lvl></Volume></Party_Mode></System></YAMAHA_AV>", value);
    }

    /// <summary>
    /// This sets power under System; SetZonePower sets it under a named zone instead.
    /// </summary>
    internal static string SetPower(string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><System><Power_Control><Power>{0}</Power></Power_Control></System></YAMAHA_AV>", value);
    }

    internal static string SetAudioMode(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Audio_Mode><Current>{1}</Current></Audio_Mode></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetTuningBand(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Tuning><Band>{1}</Band></Tuning></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// With v2, the freq argument is ignored and Val, Exp and Unit sit directly under Freq. Without
    /// v2, they are wrapped in an element named by freq. For example, freq "FM", value 8750,
    /// exponent 2 and unit "MHz" give
    /// &lt;Freq&gt;&lt;FM&gt;&lt;Val&gt;8750&lt;/Val&gt;&lt;Exp&gt;2&lt;/Exp&gt;&lt;Unit&gt;MHz&lt;/Unit&gt;&lt;/FM&gt;&lt;/Freq&gt;.
    /// </summary>
    internal static string SetFrequency(string zone, string freq, int exponent, string unit, int value, bool v2)
    {
        if (v2)
        {
            // The closing tag uses {4}, which is zone passed a second time, so it matches {0}.
            return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Tuning><Freq><Val>{1}</Val><Exp>{2}</Exp><Unit>{3}</Unit></Freq></Tuning></Play_Control></{4}></YAMAHA_AV>", zone, value, exponent, unit, zone);
        }

        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Tuning><Freq><{1}><Val>{2}</Val><Exp>{3}</Exp><Unit>{4}</Unit></{1}></Freq></Tuning></Play_Control></{0}></YAMAHA_AV>", zone, freq, value, exponent, unit);
    }

    /// <summary>
    /// Only Val is sent here, with no Exp or Unit elements, unlike SetFrequency.
    /// </summary>
    internal static string SetFrequencyValue(string zone, string freq, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Tuning><Freq><{1}><Val>{2}</Val></{1}></Freq></Tuning></Play_Control></{0}></YAMAHA_AV>", zone, freq, value);
    }

    /// <summary>
    /// With v2, freq is ignored and value goes into an Auto_Freq element directly under
    /// Play_Control. Without v2, the text "Auto " is put before value inside Val, so "Up" becomes
    /// "Auto Up".
    /// </summary>
    internal static string SetAutoFrequency(string zone, string freq, string value, bool v2)
    {
        if (v2)
        {
            return "<YAMAHA_AV cmd=\"PUT\"><" + zone + "><Play_Control><Auto_Freq>" + value + "</Auto_Freq></Play_Control></" + zone + "></YAMAHA_AV>";
        }

        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Tuning><Freq><{1}><Val>Auto {2}</Val></{1}></Freq></Tuning></Play_Control></{0}></YAMAHA_AV>", zone, freq, value);
    }

    internal static string SetPresetSelect(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Preset><Preset_Sel>{1}</Preset_Sel></Preset></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetProgramNumber(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Play_Control><Program_Number>{1}</Program_Number></Play_Control></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetBass(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Sound_Video><Tone><Bass><Val>{1}</Val><Exp>1</Exp><Unit>dB</Unit></Bass></Tone></Sound_Video></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetInputSelect(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Input><Input_Sel>{1}</Input_Sel></Input></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// The wrapper element is "Vol" when v2 is true and "Volume" otherwise; it is used for both the
    /// opening and the closing tag around Mute.
    /// </summary>
    internal static string SetMute(string zone, string value, bool v2)
    {
        var value2 = v2 ? "Vol" : "Volume";

        return "<YAMAHA_AV cmd=\"PUT\"><" + zone + "><" + value2 + "><Mute>" + value + "</Mute></" + value2 + "></" + zone + "></YAMAHA_AV>";
    }

    internal static string SetZonePower(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Power_Control><Power>{1}</Power></Power_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// Cursor here is nested under Cursor_Control, which is a different path from the List_Control
    /// cursor built by SetListCursor.
    /// </summary>
    internal static string SetCursorControl(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Cursor_Control><Cursor>{1}</Cursor></Cursor_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// Menu_Control shares the Cursor_Control parent with SetCursorControl and differs only in the
    /// inner element.
    /// </summary>
    internal static string SetMenuControl(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Cursor_Control><Menu_Control>{1}</Menu_Control></Cursor_Control></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// The scene value is placed as given inside Scene_Sel under the chosen zone.
    /// </summary>
    internal static string SetScene(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Scene><Scene_Sel>{1}</Scene_Sel></Scene></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// Sleep sits under the zone's Power_Control, next to the Power element set by SetZonePower.
    /// </summary>
    internal static string SetSleepTimer(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Power_Control><Sleep>{1}</Sleep></Power_Control></{0}></YAMAHA_AV>", zone, value);
    }

    internal static string SetTreble(string zone, string value)
    {
        return string.Format("<YAMAHA_AV cmd=\"PUT\"><{0}><Sound_Video><Tone><Treble><Val>{1}</Val><Exp>1</Exp><Unit>dB</Unit></Treble></Tone></Sound_Video></{0}></YAMAHA_AV>", zone, value);
    }

    /// <summary>
    /// The remote code is always addressed to Main_Zone, and the code text is concatenated into
    /// RC_Code as is.
    /// </summary>
    internal static string SendRemoteCode(string code)
    {
        return "<YAMAHA_AV cmd=\"PUT\"><Main_Zone><Remote_Control><RC_Code>" + code + "</RC_Code></Remote_Control></Main_Zone></YAMAHA_AV>";
    }
}
