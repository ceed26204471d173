/*
 * Builds the XML request bodies sent to the receiver. Each method returns one complete YAMAHA_AV
 * document whose cmd attribute is GET for reads or PUT for changes. The zone or source name
 * becomes the outer element, and the caller's value becomes the innermost text. Several methods
 * take an isLegacy or useLegacy flag that swaps in the older element names or values. Nothing is
 * sent or parsed here, and the methods share no state, so they can be called in any order.
 * Arguments are inserted as given, with no escaping or checking.
 */
namespace AlveMex.Communication
{
    static class YamahaReceiverCommands
    {
        /// <summary>
        /// Asks for the main zone's list of selectable inputs. This and GetUnitDescCommand are the
        /// only requests with fixed text and no arguments.
        /// </summary>
        static internal string GetInputSelectCommand()
        {
            return @"<YAMAHA_AV cmd=""GET""><Main_Zone><Input><Input_Sel_Item>GetParam</Input_Sel_Item></Input></Main_Zone></YAMAHA_AV>";
        }

        /// <summary>
        /// sourceName is used as both the opening and the closing tag, so it must be a bare element
        /// name. For example, "X" gives
        /// &lt;X&gt;&lt;List_Info&gt;GetParam&lt;/List_Info&gt;&lt;/X&gt; inside the YAMAHA_AV
        /// wrapper.
        /// </summary>
        static internal string GetListInfoCommand(string sourceName)
        {
            return string.Format(@"<YAMAHA_AV cmd=""GET""><{0}><List_Info>GetParam</List_Info></{0}></YAMAHA_AV>", sourceName);
        }

        static internal string GetPlayInfoCommand(string sourceName)
        {
            return string.Format(@"<YAMAHA_AV cmd=""GET""><{0}><Play_Info>GetParam</Play_Info></{0}></YAMAHA_AV>", sourceName);
        }

        /// <summary>
        /// Reads the preset list by putting GetParam at Play_Control/Preset/Preset_Sel_Item under
        /// the given source. GetTunerPresetCommand below selects one preset from that same Preset
        /// node.
        /// </summary>
        static internal string GetTunerPresetsCommand(string sourceName)
        {
            return string.Format(@"<YAMAHA_AV cmd=""GET""><{0}><Play_Control><Preset><Preset_Sel_Item>GetParam</Preset_Sel_Item></Preset></Play_Control></{0}></YAMAHA_AV>", sourceName);
        }

        /// <summary>
        /// Reads Basic_Status for any zone; the request differs only in the outer element that zone
        /// supplies. GetZoneConfigCommand follows the same pattern for Config.
        /// </summary>
        static internal string GetZoneStatusCommand(string zone)
        {
            return string.Format(@"<YAMAHA_AV cmd=""GET""><{0}><Basic_Status>GetParam</Basic_Status></{0}></YAMAHA_AV>", zone);
        }

        static internal string GetZoneConfigCommand(string zone)
        {
            return string.Format(@"<YAMAHA_AV cmd=""GET""><{0}><Config>GetParam</Config></{0}></YAMAHA_AV>", zone);
        }

        static internal string GetUnitDescCommand()
        {
            return @"<YAMAHA_AV cmd=""GET""><System><Unit_Desc>GetParam</Unit_Desc></System></YAMAHA_AV>";
        }

        /// <summary>
        /// Both arguments are inserted as text: output becomes the element name under HDMI/Output,
        /// and value becomes its content. Output must therefore be a valid tag name.
        /// </summary>
        static internal string GetHdmiOutCommand(string output, string value)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><System><Sound_Video><HDMI><Output><{0}>{1}</{0}></Output></HDMI></Sound_Video></System></YAMAHA_AV>", output, value);
        }

        /// <summary>
        /// From here to YPAO volume, each setter hard-codes Main_Zone, so none of them can target
        /// another zone. The leading underscore in _3D_Cinema_DSP is part of the element name.
        /// </summary>
        static internal string GetMainZone3dCinemaDspCommand(string cinemaDsp3d)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Surround><_3D_Cinema_DSP>{0}</_3D_Cinema_DSP></Surround></Main_Zone></YAMAHA_AV>", cinemaDsp3d);
        }

        static internal string GetMainZoneAdaptiveDrcCommand(string adaptiveDrc)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Sound_Video><Adaptive_DRC>{0}</Adaptive_DRC></Sound_Video></Main_Zone></YAMAHA_AV>", adaptiveDrc);
        }

        static internal string GetMainZoneDialogueLevelCommand(string dialogueLevel)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Sound_Video><Dialogue_Adjust><Dialogue_Lvl>{0}</Dialogue_Lvl></Dialogue_Adjust></Sound_Video></Main_Zone></YAMAHA_AV>", dialogueLevel);
        }

        static internal string GetMainZoneDialogueLiftCommand(string dialogueLift)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Sound_Video><Dialogue_Adjust><Dialogue_Lift>{0}</Dialogue_Lift></Dialogue_Adjust></Sound_Video></Main_Zone></YAMAHA_AV>", dialogueLift);
        }

        static internal string GetMainZoneEnhancerCommand(string enhancer)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Surround><Program_Sel><Current><Enhancer>{0}</Enhancer></Current></Program_Sel></Surround></Main_Zone></YAMAHA_AV>", enhancer);
        }

        static internal string GetMainZoneExtraBassCommand(string extraBass)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Sound_Video><Extra_Bass>{0}</Extra_Bass></Sound_Video></Main_Zone></YAMAHA_AV>", extraBass);
        }

        static internal string GetMainZonePureDirectCommand(string pureDirect)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Sound_Video><Pure_Direct><Mode>{0}</Mode></Pure_Direct></Sound_Video></Main_Zone></YAMAHA_AV>", pureDirect);
        }

        /// <summary>
        /// Exp is fixed at 1 and Unit at dB, the same as a numeric level in GetZoneVolumeCommand.
        /// The caller therefore passes the trim in that same scaled integer form, not as a decimal
        /// string.
        /// </summary>
        static internal string GetMainZoneSubwooferTrimCommand(string subwooferTrim)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Volume><Subwoofer_Trim><Val>{0}</Val><Exp>1</Exp><Unit>dB</Unit></Subwoofer_Trim></Volume></Main_Zone></YAMAHA_AV>", subwooferTrim);
        }

        /// <summary>
        /// Legacy units nest the program as Surr/Pgm_Sel/Pgm. Newer units use
        /// Surround/Program_Sel/Current/Sound_Program. Concatenation is used here instead of
        /// string.Format, with the same effect.
        /// </summary>
        static internal string GetMainZoneSurroundProgramCommand(string program, bool isLegacy)
        {
            if (isLegacy)
            {
                return @"<YAMAHA_AV cmd=""PUT""><Main_Zone><Surr><Pgm_Sel><Pgm>" + program + @"</Pgm></Pgm_Sel></Surr></Main_Zone></YAMAHA_AV>";
            }

            return @"<YAMAHA_AV cmd=""PUT""><Main_Zone><Surround><Program_Sel><Current><Sound_Program>" + program + @"</Sound_Program></Current></Program_Sel></Surround></Main_Zone></YAMAHA_AV>";
        }

        /// <summary>
        /// Uses the same legacy and newer paths as the surround program command, but the value goes
        /// into a Straight element in place of the program element.
        /// </summary>
        static internal string GetMainZoneSurroundStraightCommand(string straight, bool isLegacy)
        {
            if (isLegacy)
            {
                return @"<YAMAHA_AV cmd=""PUT""><Main_Zone><Surr><Pgm_Sel><Straight>" + straight + @"</Straight></Pgm_Sel></Surr></Main_Zone></YAMAHA_AV>";
            }

            return @"<YAMAHA_AV cmd=""PUT""><Main_Zone><Surround><Program_Sel><Current><Straight>" + straight + @"</Straight></Current></Program_Sel></Surround></Main_Zone></YAMAHA_AV>";
        }

        static internal string GetMainZoneYpaoVolumeCommand(string ypaoVolume)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><Main_Zone><Sound_Video><YPAO_Volume>{0}</YPAO_Volume></Sound_Video></Main_Zone></YAMAHA_AV>", ypaoVolume);
        }

        /// <summary>
        /// Feedback sits under Play_Control of whichever source is named, so the same builder
        /// serves any network source.
        /// </summary>
        static internal string GetNetAudioFeedbackCommand(string sourceName, string feedback)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Feedback>{1}</Feedback></Play_Control></{0}></YAMAHA_AV>", sourceName, feedback);
        }

        /// <summary>
        /// Sends a cursor move under List_Control to step back in a list. Legacy units get Left and
        /// newer units get Return; nothing else in the document changes.
        /// </summary>
        static internal string GetNetAudioMenuBackCommand(string sourceName, bool useLegacy)
        {
            var cmd = useLegacy ? @"Left" : @"Return";
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><List_Control><Cursor>{1}</Cursor></List_Control></{0}></YAMAHA_AV>", sourceName, cmd);
        }

        /// <summary>
        /// Adds the Line_ prefix itself, so callers pass only the number. For example, lineNumber
        /// "3" becomes &lt;Direct_Sel&gt;Line_3&lt;/Direct_Sel&gt;.
        /// </summary>
        static internal string GetNetAudioMenuLineSelectCommand(string sourceName, string lineNumber)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><List_Control><Direct_Sel>Line_{1}</Direct_Sel></List_Control></{0}></YAMAHA_AV>", sourceName, lineNumber);
        }

        static internal string GetNetAudioMenuPageCommand(string sourceName, string page)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><List_Control><Page>{1}</Page></List_Control></{0}></YAMAHA_AV>", sourceName, page);
        }

        /// <summary>
        /// Unlike line select, the line is inserted with no prefix. Page and Jump_Line both sit
        /// under List_Control next to Direct_Sel.
        /// </summary>
        static internal string GetNetAudioMenuJumpLineCommand(string sourceName, string line)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><List_Control><Jump_Line>{1}</Jump_Line></List_Control></{0}></YAMAHA_AV>", sourceName, line);
        }

        /// <summary>
        /// Only the element name changes between unit generations: Play on legacy units and
        /// Playback on newer ones. The name is inserted as format argument {2} in both the opening
        /// and closing tag.
        /// </summary>
        static internal string GetNetAudioPlaybackCommand(string sourceName, string playback, bool isLegacy)
        {
            var playbackName = isLegacy ? "Play" : "Playback";
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><{2}>{1}</{2}></Play_Control></{0}></YAMAHA_AV>", sourceName, playback, playbackName);
        }

        /// <summary>
        /// Has no legacy flag, so the Skip element is produced the same way for every unit.
        /// Choosing when to send it is left to the caller.
        /// </summary>
        static internal string GetNetAudioLegacySkipCommand(string sourceName, string skip)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Skip>{1}</Skip></Play_Control></{0}></YAMAHA_AV>", sourceName, skip);
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so only the exact text "One" is renamed.
        /// For example, legacy plus "One" sends &lt;Repeat&gt;Single&lt;/Repeat&gt;, while "one" or
        /// any other value passes through unchanged.
        /// </summary>
        static internal string GetNetAudioRepeatCommand(string sourceName, string repeat, bool isLegacy)
        {
            if (isLegacy && repeat == "One")
            {
                repeat = "Single";
            }
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Play_Mode><Repeat>{1}</Repeat></Play_Mode></Play_Control></{0}></YAMAHA_AV>", sourceName, repeat);
        }

        static internal string GetNetAudioShuffleCommand(string sourceName, string shuffle)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Play_Mode><Shuffle>{1}</Shuffle></Play_Mode></Play_Control></{0}></YAMAHA_AV>", sourceName, shuffle);
        }

        /// <summary>
        /// The party mode commands sit under System rather than a zone, so they take no zone
        /// argument.
        /// </summary>
        static internal string GetPartyModeCommand(string mode)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><System><Party_Mode><Mode>{0}</Mode></Party_Mode></System></YAMAHA_AV>", mode);
        }

        static internal string GetPartyModeMuteCommand(string mute)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><System><Party_Mode><Volume><Mute>{0}</Mute></Volume></Party_Mode></System></YAMAHA_AV>", mute);
        }

        static internal string GetPartyModeVolumeCommand(string volume)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><System><Party_Mode><Volume><Lvl>{0}</Lvl></Volume></Party_Mode></System></YAMAHA_AV>", volume);
        }

        /// <summary>
        /// Switches power for the whole unit under System. GetZonePowerCommand switches a single
        /// zone through the same Power_Control/Power path under that zone's element.
        /// </summary>
        static internal string GetSystemPowerCommand(string power)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><System><Power_Control><Power>{0}</Power></Power_Control></System></YAMAHA_AV>", power);
        }

        static internal string GetTunerAudioModeCommand(string sourceName, string audioMode)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Audio_Mode><Current>{1}</Current></Audio_Mode></Play_Control></{0}></YAMAHA_AV>", sourceName, audioMode);
        }

        static internal string GetTunerBandCommand(string sourceName, string band)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Tuning><Band>{1}</Band></Tuning></Play_Control></{0}></YAMAHA_AV>", sourceName, band);
        }

        /// <summary>
        /// Legacy units get Val, Exp and Unit directly under Freq, and band is ignored. Newer units
        /// wrap them in an element named by band. For example, source "T", band "B", val 8750, exp
        /// 2, unit "MHz" gives
        /// …&lt;Freq&gt;&lt;B&gt;&lt;Val&gt;8750&lt;/Val&gt;&lt;Exp&gt;2&lt;/Exp&gt;&lt;Unit&gt;MHz&lt;/Unit&gt;&lt;/B&gt;&lt;/Freq&gt;…
        /// for newer units.
        /// </summary>
        static internal string GetTunerFrequencyCommand(string sourceName, string band, int exp, string unit, int val, bool isLegacy)
        {
            if (isLegacy)
            {
                // Format argument {4} repeats sourceName to close the outer element, so it gives
                // the same result as reusing {0}.
                return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Tuning><Freq><Val>{1}</Val><Exp>{2}</Exp><Unit>{3}</Unit></Freq></Tuning></Play_Control></{4}></YAMAHA_AV>", sourceName, val, exp, unit, sourceName);
            }
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Tuning><Freq><{1}><Val>{2}</Val><Exp>{3}</Exp><Unit>{4}</Unit></{1}></Freq></Tuning></Play_Control></{0}></YAMAHA_AV>", sourceName, band, val, exp, unit);
        }

        /// <summary>
        /// This overload sends only Val inside the band element, with no Exp or Unit. It also has
        /// no legacy branch, so it always uses the newer layout.
        /// </summary>
        static internal string GetTunerFrequencyCommand(string sourceName, string band, string val)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Tuning><Freq><{1}><Val>{2}</Val></{1}></Freq></Tuning></Play_Control></{0}></YAMAHA_AV>", sourceName, band, val);
        }

        /// <summary>
        /// Legacy units get the raw val in an Auto_Freq element directly under Play_Control. Newer
        /// units get it inside the band's Val with an "Auto " prefix, so val "Up" becomes
        /// &lt;Val&gt;Auto Up&lt;/Val&gt;.
        /// </summary>
        static internal string GetTunerFrequencyAutoCommand(string sourceName, string band, string val, bool isLegacy)
        {
            if (isLegacy)
            {
                return @"<YAMAHA_AV cmd=""PUT""><" + sourceName + @"><Play_Control><Auto_Freq>" + val + @"</Auto_Freq></Play_Control></" + sourceName + @"></YAMAHA_AV>";
            }
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Tuning><Freq><{1}><Val>Auto {2}</Val></{1}></Freq></Tuning></Play_Control></{0}></YAMAHA_AV>", sourceName, band, val);
        }

        static internal string GetTunerPresetCommand(string sourceName, string preset)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Preset><Preset_Sel>{1}</Preset_Sel></Preset></Play_Control></{0}></YAMAHA_AV>", sourceName, preset);
        }

        /// <summary>
        /// Program_Number sits directly under Play_Control, beside Preset and Tuning, not inside
        /// either of them.
        /// </summary>
        static internal string GetTunerProgramNumberCommand(string sourceName, string programNumber)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Play_Control><Program_Number>{1}</Program_Number></Play_Control></{0}></YAMAHA_AV>", sourceName, programNumber);
        }

        /// <summary>
        /// Bass and treble share the Sound_Video/Tone layout and the fixed Exp 1 / dB pair,
        /// differing only in the Bass or Treble element name.
        /// </summary>
        static internal string GetZoneBassCommand(string zone, string bass)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Sound_Video><Tone><Bass><Val>{1}</Val><Exp>1</Exp><Unit>dB</Unit></Bass></Tone></Sound_Video></{0}></YAMAHA_AV>", zone, bass);
        }

        /// <summary>
        /// The input value is inserted without checking, so it must match a name the unit accepts.
        /// </summary>
        static internal string GetZoneInputCommand(string zone, string input)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Input><Input_Sel>{1}</Input_Sel></Input></{0}></YAMAHA_AV>", zone, input);
        }

        /// <summary>
        /// Legacy units wrap Mute in Vol, newer units in Volume. The same name opens and closes the
        /// wrapper.
        /// </summary>
        /// <summary>
        /// volume is either a level in tenths of a dB (-405 is -40.5 dB) or "Up"/"Down", which
        /// step by 1 dB. Legacy units wrap the level in Vol, newer ones in Volume.
        /// </summary>
        static internal string GetZoneVolumeCommand(string zone, string volume, bool isLegacy)
        {
            // name is used for both the opening and the closing wrapper tag, so they always match.
            var name = isLegacy ? "Vol" : "Volume";
            // Any text that does not parse as an int takes the step branch, including decimals.
            // For example, "-405" gives <Val>-405</Val><Exp>1</Exp><Unit>dB</Unit>. By contrast,
            // "Up" or "-40.5" gives <Val>Up 1 dB</Val> or <Val>-40.5 1 dB</Val>, with Exp and Unit
            // left empty but still present.
            var level = int.TryParse(volume, out _)
                ? "<Val>" + volume + "</Val><Exp>1</Exp><Unit>dB</Unit>"
                : "<Val>" + volume + " 1 dB</Val><Exp></Exp><Unit></Unit>";
            return @"<YAMAHA_AV cmd=""PUT""><" + zone + @"><" + name + @"><Lvl>" + level + @"</Lvl></" + name + @"></" + zone + @"></YAMAHA_AV>";
        }

        /// <summary>
        /// Mute sits under Vol or Volume, the same wrapper as the level in GetZoneVolumeCommand, so
        /// the mute and volume commands for one unit always agree on the wrapper.
        /// </summary>
        static internal string GetZoneMuteCommand(string zone, string mute, bool isLegacy)
        {
            var name = isLegacy ? "Vol" : "Volume";
            return @"<YAMAHA_AV cmd=""PUT""><" + zone + @"><" + name + @"><Mute>" + mute + @"</Mute></" + name + @"></" + zone + @"></YAMAHA_AV>";
        }
        
        static internal string GetZonePowerCommand(string zone, string power)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Power_Control><Power>{1}</Power></Power_Control></{0}></YAMAHA_AV>", zone, power);
        }

        /// <summary>
        /// Cursor and Menu_Control share the zone's Cursor_Control element, so one zone argument
        /// routes both remote navigation commands.
        /// </summary>
        static internal string GetZoneRemoteCursorCommand(string zone, string cursor)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Cursor_Control><Cursor>{1}</Cursor></Cursor_Control></{0}></YAMAHA_AV>", zone, cursor);
        }

        static internal string GetZoneRemoteMenuCommand(string zone, string menuControl)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Cursor_Control><Menu_Control>{1}</Menu_Control></Cursor_Control></{0}></YAMAHA_AV>", zone, menuControl);
        }

        /// <summary>
        /// Scene selection is per zone, so the same scene value can be sent to different zones by
        /// changing only the outer element.
        /// </summary>
        static internal string GetZoneSceneCommand(string zone, string scene)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Scene><Scene_Sel>{1}</Scene_Sel></Scene></{0}></YAMAHA_AV>", zone, scene);
        }

        /// <summary>
        /// Sleep sits under the zone's Power_Control beside Power, so it is not under System like
        /// GetSystemPowerCommand.
        /// </summary>
        static internal string GetZoneSleepCommand(string zone, string sleep)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Power_Control><Sleep>{1}</Sleep></Power_Control></{0}></YAMAHA_AV>", zone, sleep);
        }

        static internal string GetZoneTrebleCommand(string zone, string treble)
        {
            return string.Format(@"<YAMAHA_AV cmd=""PUT""><{0}><Sound_Video><Tone><Treble><Val>{1}</Val><Exp>1</Exp><Unit>dB</Unit></Treble></Tone></Sound_Video></{0}></YAMAHA_AV>", zone, treble);
        }

        /// <summary>
        /// The code is always sent under Main_Zone/Remote_Control, whatever zone the caller has in
        /// mind, and it is inserted as given.
        /// </summary>
        static internal string GetRemoteSignalCommand(string code)
        {
            return @"<YAMAHA_AV cmd=""PUT""><Main_Zone><Remote_Control><RC_Code>" + code + @"</RC_Code></Remote_Control></Main_Zone></YAMAHA_AV>";
        }
    }
}
