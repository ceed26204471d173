/*
 * Gathers the attribute names as string constants, one group per zone, so code can refer to each
 * key by a checked identifier instead of a repeated literal. Apart from lmd, each constant's value
 * is exactly its own identifier, and the zone groups share one naming shape of prefix, underscore
 * and suffix. Being const, these values can also serve as switch case labels and attribute
 * arguments, which static readonly fields cannot.
 */
using System;

namespace AlveMex.Communication {
  ///<summary>
  ///Documents the attriutes/variables used in the ISCP protocol to ease writing code
  ///</summary>
  internal class IscpAttributes {
    /// <summary>
    /// Sound mode keys carry no zone prefix, unlike the groups below.
    /// </summary>
    public const String sound_mode = "sound_mode";
    public const String sound_mode_list = "sound_mode_list";
    /// <summary>
    /// The only constant whose value differs from its identifier: the value is upper case, so a
    /// case-sensitive comparison against "lmd" would not match it.
    /// </summary>
    public const String lmd = "LMD";

    /// <summary>
    /// One media command key per zone; the prefix main stands where the other groups use zone2,
    /// zone3 and zone4.
    /// </summary>
    public const String main_media_command = "main_media_command";
    public const String zone2_media_command = "zone2_media_command";
    public const String zone3_media_command = "zone3_media_command";
    public const String zone4_media_command = "zone4_media_command";

    /// <summary>
    /// Main zone keys; the zone2 and zone3 groups repeat these eighteen suffixes with their own
    /// prefix, so "zone2" plus "_volume" gives "zone2_volume", the value of zone2_volume.
    /// </summary>
    public const String main_volume = "main_volume";
    public const String main_mute = "main_mute";
    public const String main_bass = "main_bass";
    public const String main_treble = "main_treble";
    public const String main_power = "main_power";
    public const String main_track = "main_track";
    public const String main_artist = "main_artist";
    public const String main_album = "main_album";
    public const String main_albumart_url = "main_albumart_url";
    public const String main_play_modes = "main_play_modes";
    public const String main_playback_actions = "main_playback_actions";
    public const String main_source = "main_source";
    public const String main_playback = "main_playback";
    public const String main_repeat = "main_repeat";
    public const String main_shuffle = "main_shuffle";
    public const String main_feedback = "main_feedback";
    public const String main_track_duration = "main_track_duration";
    public const String main_track_time = "main_track_time";

    /// <summary>
    /// Same eighteen suffixes as the main zone, with the zone2 prefix.
    /// </summary>
    public const String zone2_volume = "zone2_volume";
    public const String zone2_mute = "zone2_mute";
    public const String zone2_bass = "zone2_bass";
    public const String zone2_treble = "zone2_treble";
    public const String zone2_power = "zone2_power";
    public const String zone2_track = "zone2_track";
    public const String zone2_artist = "zone2_artist";
    public const String zone2_album = "zone2_album";
    public const String zone2_albumart_url = "zone2_albumart_url";
    public const String zone2_play_modes = "zone2_play_modes";
    public const String zone2_playback_actions = "zone2_playback_actions";
    public const String zone2_source = "zone2_source";
    public const String zone2_playback = "zone2_playback";
    public const String zone2_repeat = "zone2_repeat";
    public const String zone2_shuffle = "zone2_shuffle";
    public const String zone2_feedback = "zone2_feedback";
    public const String zone2_track_duration = "zone2_track_duration";
    public const String zone2_track_time = "zone2_track_time";

    /// <summary>
    /// Same eighteen suffixes as the main zone, with the zone3 prefix.
    /// </summary>
    public const String zone3_volume = "zone3_volume";
    public const String zone3_mute = "zone3_mute";
    public const String zone3_bass = "zone3_bass";
    public const String zone3_treble = "zone3_treble";
    public const String zone3_power = "zone3_power";
    public const String zone3_track = "zone3_track";
    public const String zone3_artist = "zone3_artist";
    public const String zone3_album = "zone3_album";
    public const String zone3_albumart_url = "zone3_albumart_url";
    public const String zone3_play_modes = "zone3_play_modes";
    public const String zone3_playback_actions = "zone3_playback_actions";
    public const String zone3_source = "zone3_source";
    public const String zone3_playback = "zone3_playback";
    public const String zone3_repeat = "zone3_repeat";
    public const String zone3_shuffle = "zone3_shuffle";
    public const String zone3_feedback = "zone3_feedback";
    public const String zone3_track_duration = "zone3_track_duration";
    public const String zone3_track_time = "zone3_track_time";

    /// <summary>
    /// Zone 4 has sixteen keys, the main zone's suffixes minus bass and treble, so no zone4_bass or
    /// zone4_treble constant exists to refer to.
    /// </summary>
    public const String zone4_volume = "zone4_volume";
    public const String zone4_mute = "zone4_mute";
    public const String zone4_power = "zone4_power";
    public const String zone4_track = "zone4_track";
    public const String zone4_artist = "zone4_artist";
    public const String zone4_album = "zone4_album";
    public const String zone4_albumart_url = "zone4_albumart_url";
    public const String zone4_play_modes = "zone4_play_modes";
    public const String zone4_playback_actions = "zone4_playback_actions";
    public const String zone4_source = "zone4_source";
    public const String zone4_playback = "zone4_playback";
    public const String zone4_repeat = "zone4_repeat";
    public const String zone4_shuffle = "zone4_shuffle";
    public const String zone4_feedback = "zone4_feedback";
    public const String zone4_track_duration = "zone4_track_duration";
    public const String zone4_track_time = "zone4_track_time";

  }

}
