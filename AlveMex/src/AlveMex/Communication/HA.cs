/*
 * Holds one bit-mask enum per device domain, naming the feature bits that domain can report as
 * supported. Each member is a distinct power of two, so a domain's supported-features number is
 * decoded by ANDing it with members of that domain's enum. Bit meanings are per enum:
 * SUPPORT_TURN_ON is 128 for media players but 1 for vacuums, so a value must be read against its
 * own domain.
 */
namespace AlveMex.Communication
{
    enum HAAlarmControlPanelFeatures
    {
        /// <summary>
        /// A panel reporting 0x1 | 0x4 = 5 supports arm-home and arm-night only.
        /// </summary>
        SUPPORT_ALARM_ARM_HOME = 0x1,
        SUPPORT_ALARM_ARM_AWAY = 0x2,
        SUPPORT_ALARM_ARM_NIGHT = 0x4,
        SUPPORT_ALARM_TRIGGER = 0x8,
        SUPPORT_ALARM_ARM_CUSTOM_BYPASS = 0x10,
    }
    enum HACameraFeatures
    {
        SUPPORT_ON_OFF = 0x1,
        SUPPORT_STREAM = 0x2,
    }
    enum HAClimateFeatures
    {
        SUPPORT_TARGET_TEMPERATURE = 0x1,
        /// <summary>
        /// Decimal and hex values are mixed here, but every member is still a single bit.
        /// </summary>
        SUPPORT_TARGET_TEMPERATURE_RANGE = 2,
        SUPPORT_TARGET_HUMIDITY = 4,
        SUPPORT_FAN_MODE = 8,
        SUPPORT_PRESET_MODE = 16,
        SUPPORT_SWING_MODE = 32,
        SUPPORT_AUX_HEAT = 64,
    }
    enum HACoverFeatures
    {
        SUPPORT_OPEN = 0x01,
        SUPPORT_CLOSE = 0x02,
        SUPPORT_SET_POSITION = 0x04,
        SUPPORT_STOP = 0x08,
        SUPPORT_OPEN_TILT = 0x10,
        SUPPORT_CLOSE_TILT = 0x20,
        SUPPORT_STOP_TILT = 0x40,
        /// <summary>
        /// Bits 0x10 to 0x80 cover tilt; a value of 0x0F means open, close, set position and stop
        /// without any tilt support.
        /// </summary>
        SUPPORT_SET_TILT_POSITION = 0x80,
    }
    enum HAFanFeatures
    {
        SUPPORT_SET_SPEED = 0x01,
        SUPPORT_OSCILLATE = 0x02,
        SUPPORT_DIRECTION = 0x04,
        SUPPORT_PRESET_MODE = 0x08,
    }
    enum HALightFeatures
    {
        SUPPORT_BRIGHTNESS = 0x01,
        SUPPORT_COLOR_TEMP = 0x02,
        SUPPORT_EFFECT = 0x04,
        SUPPORT_FLASH = 0x08,
        SUPPORT_COLOR = 0x10,
        SUPPORT_TRANSITION = 0x20,
        SUPPORT_WHITE_VALUE = 0x80,
    }
    enum HAMediaPlayerFeatures
    {
        SUPPORT_PAUSE = 1,
        SUPPORT_SEEK = 2,
        SUPPORT_VOLUME_SET = 4,
        SUPPORT_VOLUME_MUTE = 8,
        SUPPORT_PREVIOUS_TRACK = 16,
        SUPPORT_NEXT_TRACK = 32,
        SUPPORT_TURN_ON = 128,
        SUPPORT_TURN_OFF = 256,
        SUPPORT_PLAY_MEDIA = 512,
        SUPPORT_VOLUME_STEP = 1024,
        SUPPORT_SELECT_SOURCE = 2048,
        SUPPORT_STOP = 4096,
        SUPPORT_CLEAR_PLAYLIST = 8192,
        SUPPORT_PLAY = 16384,
        SUPPORT_SHUFFLE_SET = 32768,
        SUPPORT_SELECT_SOUND_MODE = 65536,
        SUPPORT_BROWSE_MEDIA = 131072,
        /// <summary>
        /// At 262144 (bit 18) this is the highest bit in the enum, so combined values still fit an
        /// int.
        /// </summary>
        SUPPORT_REPEAT_SET = 262144
    }
    enum HAVacuumFeatures
    {
        SUPPORT_TURN_ON = 0x01,
        SUPPORT_TURN_OFF = 0x02,
        SUPPORT_PAUSE = 0x04,
        SUPPORT_STOP = 0x08,
        SUPPORT_RETURN_HOME = 0x10,
        SUPPORT_FAN_SPEED = 0x20,
        SUPPORT_BATTERY = 0x40,
        SUPPORT_STATUS = 0x80,
        SUPPORT_SEND_COMMAND = 0x100,
        SUPPORT_LOCATE = 0x200,
        SUPPORT_CLEAN_SPOT = 0x400,
        SUPPORT_MAP = 0x800,
        SUPPORT_STATE = 0x1000,
        SUPPORT_START = 0x2000,
    }
    enum HAWaterHeaterFeatures
    {
        SUPPORT_TARGET_TEMPERATURE = 1,
        SUPPORT_OPERATION_MODE = 2,
        SUPPORT_AWAY_MODE = 4,
    }
}
