/*
 * Selects an IP camera's video format: MJPEG, JPEG or FFmpeg.
 */
namespace AlveMex.Communication
{
    internal enum IPCameraCodec
    {
        MJPEG,
        JPEG,
        FFmpeg,
    }
}
