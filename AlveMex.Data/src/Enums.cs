/*
 * Declares shared enums for device categories, app and version choices, per-integration attribute
 * name sets, UI layout and theme options, plus one class of theme-resource string constants. No
 * type here has methods or instance state. Each enum takes its integer values from position
 * starting at 0, so the first member is what any unset field reads as, and inserting a member
 * shifts every later value. Many attribute members use lower-case snake_case names, and
 * Enum.ToString or Enum.Parse use those names as written. Several attribute sets share member
 * names at different positions, so converting a value from one enum to another must go by name,
 * not by number.
 */
namespace AlveMex.Data
{
    /// <summary>
    /// Members are lower-case, so their text from ToString is lower-case too; recasing a member
    /// changes that text.
    /// </summary>
    public enum SmartThingsCategory
    {
        device,
        routine
    }

    /// <summary>
    /// UI5 comes first, so a field that is never set reads as UI5 (value 0).
    /// </summary>
    public enum VeraVersion
    {
        UI5,
        UI7
    }

    public enum VeraCategory
    {
        device,
        scene
    }

    /// <summary>
    /// Same names and order as VeraCategory, so device is 0 and scene is 1 in both.
    /// </summary>
    public enum TuyaCategory
    {
        device,
        scene
    }

    public enum TuyaApp
    {
        TuyaSmart,
        SmartLife
    }

    /// <summary>
    /// US is 0, so an unset region reads as US; IN is 3.
    /// </summary>
    public enum TuyaRegion
    {
        US,
        CN,
        EU,
        IN
    }

    /// <summary>
    /// Unlike the sibling category enums, these members are PascalCase, so their text is Device
    /// rather than device.
    /// </summary>
    public enum WinkControlType
    {
        Device,
        Group,
        Scene
    }

    /// <summary>
    /// group sits between device and scene, so scene is 2 here against 1 in the two-member category
    /// enums.
    /// </summary>
    public enum ZipatoCategory
    {
        device,
        group,
        scene
    }

    public enum ZipatoVersion
    {
        V2,
        V3
    }

    /// <summary>
    /// Undefined is listed first, so an unset field reads as Undefined rather than Ftp.
    /// </summary>
    public enum PublishLocation
    {
        Undefined,
        Ftp,
        Wpd,
        WindowsApp
    }

    /// <summary>
    /// Names shared with UpnpMediaRendererAttribute keep the same values only through feedback
    /// (22); group_command takes 23 here, which puts player_album at 24 here but at 23 there.
    /// </summary>
    public enum SonosAttribute
    {
        av_transport_uri,
        current_play_mode,
        current_track,
        current_track_album,
        current_track_album_art_uri,
        current_track_creator,
        current_track_duration,
        current_track_duration_total_seconds,
        current_track_title,
        current_transport_actions,
        mute,
        next,
        number_of_tracks,
        pause,
        play,
        previous,
        record,
        relative_time_position,
        relative_time_position_total_seconds,
        stop,
        transport_state,
        volume,
        feedback,
        /// <summary>
        /// The only member here with no counterpart in UpnpMediaRendererAttribute; every player_
        /// member after it sits one place later than its namesake there.
        /// </summary>
        group_command,
        /// <summary>
        /// The fourteen player_ suffixes from album to volume appear in this same order in the
        /// renderer enum and in each zone block of the two Yamaha enums.
        /// </summary>
        player_album,
        player_albumart_url,
        player_artist,
        player_feedback,
        player_mute,
        player_play_modes,
        player_playback,
        player_playback_actions,
        player_power,
        player_repeat,
        player_shuffle,
        player_source,
        player_track,
        player_volume
    }

    /// <summary>
    /// power is 0 here, while it is 1 in UpnpDeviceAttribute and UpnpDimmableLightAttribute, so
    /// values cannot be cast across.
    /// </summary>
    public enum UpnpBinaryLightAttribute
    {
        power
    }

    /// <summary>
    /// The first 23 members, av_transport_uri through feedback, match the enum above by both name
    /// and value; player_album is 23 here.
    /// </summary>
    public enum UpnpMediaRendererAttribute
    {
        av_transport_uri,
        current_play_mode,
        current_track,
        current_track_album,
        current_track_album_art_uri,
        current_track_creator,
        current_track_duration,
        current_track_duration_total_seconds,
        current_track_title,
        current_transport_actions,
        mute,
        next,
        number_of_tracks,
        pause,
        play,
        previous,
        record,
        relative_time_position,
        relative_time_position_total_seconds,
        stop,
        transport_state,
        volume,
        feedback,
        player_album,
        player_albumart_url,
        player_artist,
        player_feedback,
        player_mute,
        player_play_modes,
        player_playback,
        player_playback_actions,
        player_power,
        player_repeat,
        player_shuffle,
        player_source,
        player_track,
        player_volume,
        /// <summary>
        /// Members from album_artist on follow the player_ block and take values 37 (album_artist)
        /// through 46 (is_playing).
        /// </summary>
        album_artist,
        queue_index,
        queue_duration,
        queue_position,
        current_artist_name,
        track_index,
        device_icon,
        cross_fade_mode,
        current_transport_state,
        is_playing,
    }

    /// <summary>
    /// binary_state is 0 and brightness is 1.
    /// </summary>
    public enum UpnpBelkinDimmerAttribute
    {
        binary_state,
        brightness
    }

    public enum UpnpBelkinInsightAttribute
    {
        binary_state
    }

    public enum UpnpBelkinLightSwitchAttribute
    {
        binary_state
    }

    public enum UpnpBelkinSwitchAttribute
    {
        binary_state
    }

    /// <summary>
    /// level and power lead, so shared names sit later than in UpnpMediaRendererAttribute:
    /// current_transport_actions is 11 here against 9 there, mute is 13 against 10 (after
    /// current_valid_play_modes), and next is 15 against 11 (after mute_alternate).
    /// </summary>
    public enum UpnpDeviceAttribute
    {
        level,
        power,

        av_transport_uri,
        current_play_mode,
        current_track,
        current_track_album,
        current_track_album_art_uri,
        current_track_creator,
        current_track_duration,
        current_track_duration_total_seconds,
        current_track_title,
        current_transport_actions,
        /// <summary>
        /// Inserted inside the run shared with the renderer enum, widening the offset from that
        /// point on.
        /// </summary>
        current_valid_play_modes,
        mute,
        mute_alternate,
        next,
        number_of_tracks,
        pause,
        play,
        playback,
        previous,
        record,
        relative_time_position,        
        relative_time_position_total_seconds,
        repeat,
        shuffle,
        stop,
        transport_state,
        volume,
        source,
        transport_status,
        artwork,
        fade_mode,
    }

    /// <summary>
    /// level 0 and power 1, the same names and values as the first two members of
    /// UpnpDeviceAttribute.
    /// </summary>
    public enum UpnpDimmableLightAttribute
    {
        level,
        power
    }

    /// <summary>
    /// A single member, so icon_uri is also the default value.
    /// </summary>
    public enum UpnpMediaServerAttribute
    {
        icon_uri
    }

    public enum WeMoLinkCategory
    {
        device,
        group
    }

    /// <summary>
    /// brightness is 0 and power is 1; power keeps the same value as in UpnpDeviceAttribute.
    /// </summary>
    public enum WeMoLinkAttribute
    {
        brightness,
        power
    }

    public enum WemoClientAttribute
    {
        binary_state,
        brightness
    }

    /// <summary>
    /// Members fall into runs by prefix: netusb_ menu and playback, tuner_, a main_ block, then
    /// zone2_, zone3_ and zone4_ blocks.
    /// </summary>
    public enum YamahaMusicCastAttribute
    {
        netusb_menu_is_open,
        netusb_menu_layer,
        netusb_menu_max_line,
        netusb_menu_index,
        netusb_menu_playing_index,
        netusb_menu_name,
        netusb_menu_line_1_text,
        netusb_menu_line_1_attribute,
        netusb_menu_line_1_thumbnail,
        netusb_menu_line_2_text,
        netusb_menu_line_2_attribute,
        netusb_menu_line_2_thumbnail,
        netusb_menu_line_3_text,
        netusb_menu_line_3_attribute,
        netusb_menu_line_3_thumbnail,
        netusb_menu_line_4_text,
        netusb_menu_line_4_attribute,
        netusb_menu_line_4_thumbnail,
        netusb_menu_line_5_text,
        netusb_menu_line_5_attribute,
        netusb_menu_line_5_thumbnail,
        netusb_menu_line_6_text,
        netusb_menu_line_6_attribute,
        netusb_menu_line_6_thumbnail,
        netusb_menu_line_7_text,
        netusb_menu_line_7_attribute,
        netusb_menu_line_7_thumbnail,
        netusb_menu_line_8_text,
        netusb_menu_line_8_attribute,
        netusb_menu_line_8_thumbnail,
        /// <summary>
        /// netusb_menu_back is 30, right after the last line triple.
        /// </summary>
        netusb_menu_back,
        netusb_menu_refresh,
        netusb_menu_page_number,
        netusb_menu_page_count,
        netusb_menu_page_next,
        netusb_menu_page_previous,
        netusb_menu_line_select,
        netusb_input,
        netusb_playback,
        netusb_repeat,
        netusb_shuffle,
        netusb_play_time,
        netusb_total_time,
        netusb_artist,
        netusb_album,
        netusb_track,
        netusb_albumart_url,
        netusb_albumart_id,
        netusb_usb_devicetype,
        netusb_auto_stopped,
        netusb_attribute,
        netusb_play_type,
        netusb_feedback,
        /// <summary>
        /// AM and FM each carry their own preset, frequency and tuned members, beside a
        /// band-neutral tuner_frequency and its unit.
        /// </summary>
        tuner_band,
        tuner_auto_scan,
        tuner_am_preset,
        tuner_am_frequency,
        tuner_am_tuned,
        tuner_fm_preset,
        tuner_fm_frequency,
        tuner_fm_tuned,
        tuner_fm_audio_mode,
        tuner_frequency,
        tuner_frequency_unit,
        tuner_rds_program_type,
        tuner_rds_program_service,
        tuner_rds_radio_text_a,
        tuner_rds_radio_text_b,
        /// <summary>
        /// The main block has 31 members; its six sound_program, clear_voice and link_ entries have
        /// no zone counterpart, so main_x and zone2_x are not a fixed distance apart.
        /// </summary>
        main_power,
        main_volume,
        main_volume_decibel,
        main_mute,
        main_max_volume,
        main_bass,
        main_treble,
        main_input,
        main_distribution_enable,
        main_sound_program,
        main_sound_program_text,
        main_sound_program_list,
        main_clear_voice,
        main_link_control,
        main_link_audio_delay,
        main_disable_flags,
        main_media_command,
        main_player_album,
        main_player_albumart_url,
        main_player_artist,
        main_player_feedback,
        main_player_mute,
        main_player_play_modes,
        main_player_playback,
        main_player_playback_actions,
        main_player_power,
        main_player_repeat,
        main_player_shuffle,
        main_player_source,
        main_player_track,
        main_player_volume,

        /// <summary>
        /// Each zone block holds the same 25 suffixes in the same order, so zone3_x is zone2_x + 25
        /// and zone4_x is zone2_x + 50.
        /// </summary>
        zone2_power,
        zone2_volume,
        zone2_volume_decibel,
        zone2_mute,
        zone2_max_volume,
        zone2_bass,
        zone2_treble,
        zone2_input,
        zone2_distribution_enable,
        zone2_disable_flags,
        zone2_media_command,
        zone2_player_album,
        zone2_player_albumart_url,
        zone2_player_artist,
        zone2_player_feedback,
        zone2_player_mute,
        zone2_player_play_modes,
        zone2_player_playback,
        zone2_player_playback_actions,
        zone2_player_power,
        zone2_player_repeat,
        zone2_player_shuffle,
        zone2_player_source,
        zone2_player_track,
        zone2_player_volume,

        zone3_power,
        zone3_volume,
        zone3_volume_decibel,
        zone3_mute,
        zone3_max_volume,
        zone3_bass,
        zone3_treble,
        zone3_input,
        zone3_distribution_enable,
        zone3_disable_flags,
        zone3_media_command,
        zone3_player_album,
        zone3_player_albumart_url,
        zone3_player_artist,
        zone3_player_feedback,
        zone3_player_mute,
        zone3_player_play_modes,
        zone3_player_playback,
        zone3_player_playback_actions,
        zone3_player_power,
        zone3_player_repeat,
        zone3_player_shuffle,
        zone3_player_source,
        zone3_player_track,
        zone3_player_volume,

        zone4_power,
        zone4_volume,
        zone4_volume_decibel,
        zone4_mute,
        zone4_max_volume,
        zone4_bass,
        zone4_treble,
        zone4_input,
        zone4_distribution_enable,
        zone4_disable_flags,
        zone4_media_command,
        zone4_player_album,
        zone4_player_albumart_url,
        zone4_player_artist,
        zone4_player_feedback,
        zone4_player_mute,
        zone4_player_play_modes,
        zone4_player_playback,
        zone4_player_playback_actions,
        zone4_player_power,
        zone4_player_repeat,
        zone4_player_shuffle,
        zone4_player_source,
        zone4_player_track,
        zone4_player_volume
    }

    /// <summary>
    /// None is 0, so an unset path type reads as None.
    /// </summary>
    public enum TcpStatusPathType
    {
        None,
        Json,
        Xml,
        Regex
    }

    /// <summary>
    /// Lower-case members; their text from ToString is zone, source or system.
    /// </summary>
    public enum RussoundCategory
    {
        zone,
        source,
        system
    }

    /// <summary>
    /// Zone controls use zone_2_ with an underscore, while the player blocks further down use
    /// zone2_; both spellings live in this enum, so a lookup by text must match the exact form.
    /// </summary>
    public enum YamahaReceiverAttribute
    {
        hdmi_out_1,
        hdmi_out_2,
        net_audio_menu_back,
        net_audio_menu_enable,
        net_audio_menu_layer,
        net_audio_menu_line_1_text,
        net_audio_menu_line_1_type,
        net_audio_menu_line_2_text,
        net_audio_menu_line_2_type,
        net_audio_menu_line_3_text,
        net_audio_menu_line_3_type,
        net_audio_menu_line_4_text,
        net_audio_menu_line_4_type,
        net_audio_menu_line_5_text,
        net_audio_menu_line_5_type,
        net_audio_menu_line_6_text,
        net_audio_menu_line_6_type,
        net_audio_menu_line_7_text,
        net_audio_menu_line_7_type,
        net_audio_menu_line_8_text,
        net_audio_menu_line_8_type,
        net_audio_menu_line_count,
        net_audio_menu_line_index,
        net_audio_menu_line_select,
        net_audio_menu_name,
        net_audio_menu_page_count,
        net_audio_menu_page_number,
        net_audio_menu_status,
        net_audio_album,
        net_audio_albumart_url,
        net_audio_artist,
        net_audio_feedback,
        net_audio_playback,
        net_audio_repeat,
        net_audio_shuffle,
        net_audio_song,
        net_audio_source,
        net_audio_station,
        net_audio_status,
        party_mode,
        party_mode_mute,
        party_mode_volume,
        system_power,
        tuner_album,
        tuner_artist,
        tuner_audio_mode,
        tuner_band,
        tuner_category,
        tuner_frequency,
        tuner_frequency_unit,
        tuner_max_program_number,
        tuner_preset,
        tuner_program_number,
        tuner_rds_ct,
        tuner_rds_eon,
        tuner_rds_ps,
        tuner_rds_pty,
        tuner_rds_rt_a,
        tuner_rds_rt_b,
        tuner_station,
        tuner_title,
        /// <summary>
        /// main_zone_ members run in one block; the zone_2_ to zone_4_ blocks that follow carry
        /// only eleven of these suffixes.
        /// </summary>
        main_zone_3d_cinema_dsp,
        main_zone_adaptive_drc,
        main_zone_dialogue_level,
        main_zone_dialogue_lift,
        main_zone_dsp,
        main_zone_dsp_list,
        main_zone_enhancer,
        main_zone_extra_bass,
        main_zone_pure_direct,
        main_zone_straight,
        main_zone_subwoofer_trim,
        main_zone_ypao_volume,
        main_zone_bass,
        main_zone_input,
        main_zone_media_command,
        main_zone_mute,
        main_zone_power,
        main_zone_remote_cursor,
        main_zone_remote_menu,
        main_zone_scene,
        main_zone_sleep,
        main_zone_treble,
        main_zone_volume,
        /// <summary>
        /// Each zone_N_ block has the same 11 suffixes in the same order, so zone_3_x is zone_2_x +
        /// 11.
        /// </summary>
        zone_2_bass,
        zone_2_input,
        zone_2_media_command,
        zone_2_mute,
        zone_2_power,        
        zone_2_remote_cursor,        
        zone_2_remote_menu,         
        zone_2_scene,
        zone_2_sleep,
        zone_2_treble,
        zone_2_volume,
        zone_3_bass,
        zone_3_input,
        zone_3_media_command,
        zone_3_mute,
        zone_3_power,        
        zone_3_remote_cursor,        
        zone_3_remote_menu,         
        zone_3_scene,
        zone_3_sleep,
        zone_3_treble,
        zone_3_volume,
        zone_4_bass,
        zone_4_input,
        zone_4_media_command,
        zone_4_mute,
        zone_4_power,        
        zone_4_remote_cursor,        
        zone_4_remote_menu,         
        zone_4_scene,
        zone_4_sleep,
        zone_4_treble,
        zone_4_volume,
        /// <summary>
        /// Four consecutive player blocks of the fourteen shared suffixes follow, so zone2_player_x
        /// is main_player_x + 14 and zone4_player_x is main_player_x + 42.
        /// </summary>
        main_player_album,
        main_player_albumart_url,
        main_player_artist,
        main_player_feedback,
        main_player_mute,
        main_player_play_modes,
        main_player_playback,
        main_player_playback_actions,
        main_player_power,
        main_player_repeat,
        main_player_shuffle,
        main_player_source,
        main_player_track,
        main_player_volume,

        zone2_player_album,
        zone2_player_albumart_url,
        zone2_player_artist,
        zone2_player_feedback,
        zone2_player_mute,
        zone2_player_play_modes,
        zone2_player_playback,
        zone2_player_playback_actions,
        zone2_player_power,
        zone2_player_repeat,
        zone2_player_shuffle,
        zone2_player_source,
        zone2_player_track,
        zone2_player_volume,

        zone3_player_album,
        zone3_player_albumart_url,
        zone3_player_artist,
        zone3_player_feedback,
        zone3_player_mute,
        zone3_player_play_modes,
        zone3_player_playback,
        zone3_player_playback_actions,
        zone3_player_power,
        zone3_player_repeat,
        zone3_player_shuffle,
        zone3_player_source,
        zone3_player_track,
        zone3_player_volume,

        zone4_player_album,
        zone4_player_albumart_url,
        zone4_player_artist,
        zone4_player_feedback,
        zone4_player_mute,
        zone4_player_play_modes,
        zone4_player_playback,
        zone4_player_playback_actions,
        zone4_player_power,
        zone4_player_repeat,
        zone4_player_shuffle,
        zone4_player_source,
        zone4_player_track,
        zone4_player_volume
    }

    /// <summary>
    /// Accent, Background and Foreground each have a matching constant in ThemeResource below;
    /// Custom has none.
    /// </summary>
    public enum ThemeColorType
    {
        Accent,
        Background,
        Foreground,
        Custom
    }

    /// <summary>
    /// Names and order match the ViewMode in the Legacy namespace, so a value converted by number
    /// keeps its name.
    /// </summary>
    public enum ViewMode
    {
        Auto,
        Grid,
        List
    }

    /// <summary>
    /// Values come from position: SetVariable is 0 and is what an unset action reads as, and
    /// PopToRoot is 7.
    /// </summary>
    public enum VariableActionType
    {
        SetVariable,
        RefreshDevice,
        Delay,
        OpenAlexaVoiceService,
        OpenUri,
        PushPage,
        PopPage,
        PopToRoot
    }

    /// <summary>
    /// Same members and order as the Legacy Orientation, so values convert by number without
    /// changing name.
    /// </summary>
    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public enum TabBarPlacement
    {
        Top,
        Bottom
    }

    /// <summary>
    /// Same members and order as the Legacy Stretch, so a value converted by number keeps its name.
    /// </summary>
    public enum Stretch
    {
        Fill,
        Uniform,
        UniformToFill
    }

    /// <summary>
    /// Tile is 0, so an unset page type reads as Tile.
    /// </summary>
    public enum NewPageType
    {
        Tile,
        ContentPage,
        TabbedPage,
        Content
    }

    /// <summary>
    /// Holds XAML ThemeResource markup-extension text as string constants, one for each non-custom
    /// ThemeColorType member.
    /// </summary>
    public static class ThemeResource
    {
        public const string AccentColor = "{ThemeResource AccentColor}";
        public const string BackgroundColor = "{ThemeResource BackgroundColor}";
        public const string ForegroundColor = "{ThemeResource ForegroundColor}";
    }

    /// <summary>
    /// Temperatures come in _f and _c pairs for target, target high, target low and ambient; each
    /// pair sits side by side.
    /// </summary>
    public enum NestThermostatAttribute
    {
        is_using_emergency_heat,
        target_temperature_f,
        target_temperature_c,
        target_temperature_high_f,
        target_temperature_high_c,
        target_temperature_low_f,
        target_temperature_low_c,
        hvac_mode,
        ambient_temperature_f,
        ambient_temperature_c,
        hvac_state,
        away,
        is_online,
        is_connected,
        leaf_color_status,
        has_green_leaf_color_status,
    }

    /// <summary>
    /// All is 0, so an unset operator reads as All.
    /// </summary>
    public enum TriggersOperator
    {
        All,
        Any
    }
}
