/*
 * Bit masks for the media commands a cast receiver supports; each single command owns one bit, so
 * support values are built with OR and tested with AND.
 */
namespace AlveMex.Communication
{
    enum GoogleCastCommand
    {
        CMD_SUPPORT_PAUSE = 0x1,
        CMD_SUPPORT_SEEK = 0x2,
        CMD_SUPPORT_STREAM_VOLUME = 0x4,
        CMD_SUPPORT_STREAM_MUTE = 0x8,
        /// <summary>
        /// 12303 is 0x300F: pause, seek, stream volume, stream mute, edit tracks and playback rate
        /// together.
        /// </summary>
        CMD_SUPPORT_ALL_BASIC_MEDIA = 12303,
        CMD_SUPPORT_QUEUE_NEXT = 0x40,
        CMD_SUPPORT_QUEUE_PREV = 0x80,
        CMD_SUPPORT_QUEUE_SHUFFLE = 0x100,
        CMD_SUPPORT_SKIP_AD = 0x200,
        CMD_SUPPORT_QUEUE_REPEAT_ALL = 0x400,
        CMD_SUPPORT_QUEUE_REPEAT_ONE = 0x800,
        /// <summary>
        /// 3072 is 0x400 | 0x800, so it covers both repeat-all and repeat-one.
        /// </summary>
        CMD_SUPPORT_QUEUE_REPEAT = 3072,
        CMD_SUPPORT_EDIT_TRACKS = 0x1000,
        CMD_SUPPORT_PLAYBACK_RATE = 0x2000,
        CMD_SUPPORT_LIKE = 0x4000,
        CMD_SUPPORT_DISLIKE = 0x8000,
        CMD_SUPPORT_FOLLOW = 0x10000,
        CMD_SUPPORT_UNFOLLOW = 0x20000,
        CMD_SUPPORT_STREAM_TRANSFER = 0x40000,
        CMD_SUPPORT_SKIP_FORWARD = 0x10,
        CMD_SUPPORT_SKIP_BACKWARD = 0x20,
    }
}
