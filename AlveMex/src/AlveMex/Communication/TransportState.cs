/*
 * Holds transport state names as lowercase snake_case string constants, so every comparison uses
 * one spelling instead of repeated literals.
 */
namespace AlveMex.Communication
{
    internal static class TransportState
    {
        public const string Stopped = "stopped";
        public const string Playing = "playing";
        public const string Transitioning = "transitioning";
        /// <summary>
        /// Pausing is split into separate playback and recording values.
        /// </summary>
        public const string PausedPlayback = "paused_playback";
        public const string PausedRecording = "paused_recording";
        public const string Recording = "recording";
        public const string NoMediaPresent = "no_media_present";
    }
}
