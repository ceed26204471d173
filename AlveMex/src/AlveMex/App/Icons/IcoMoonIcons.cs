namespace AlveMex.App.Icons
{
    static class IcoMoonIcons
    {
        public const string AirPlayAudio = "\ue900";
        public const string AirPlayVideo = "\ue901";
        public const string Alexa = "\ue902";
        public const string Amazon = "\ue903";
        public const string Chromecast = "\ue904";
        public const string Deezer = "\ue905";
        public const string FlareConnect = "\ue906";
        public const string HDRadio = "\ue907";
        public const string iHeartRadio = "\ue908";
        public const string LastFM = "\ue909";
        public const string MaterialBattery = "\ue90a";
        /// <summary>
        /// MaterialBattery0 to MaterialBattery9 take ten consecutive code points, so each value is
        /// U+E90B plus the constant's digit; for example, MaterialBattery3 is U+E90B + 3 = U+E90E.
        /// </summary>
        public const string MaterialBattery0 = "\ue90b";
        public const string MaterialBattery1 = "\ue90c";
        public const string MaterialBattery2 = "\ue90d";
        public const string MaterialBattery3 = "\ue90e";
        public const string MaterialBattery4 = "\ue90f";
        public const string MaterialBattery5 = "\ue910";
        public const string MaterialBattery6 = "\ue911";
        public const string MaterialBattery7 = "\ue912";
        public const string MaterialBattery8 = "\ue913";
        public const string MaterialBattery9 = "\ue914";
        public const string MaterialBatteryUnknown = "\ue915";
        public const string MaterialCable = "\ue916";
        public const string MaterialReceiver = "\ue917";
        public const string MaterialRemote = "\ue918";
        public const string MaterialToggleBorder = "\ue919";
        public const string Napster = "\ue91a";
        public const string Pandora = "\ue91b";
        public const string PlayFi = "\ue91c";
        public const string RadioDotCom = "\ue91d";
        public const string SegoeCable = "\ue91e";
        public const string SegoeFan = "\ue91f";
        public const string SegoeFullScreen = "\ue920";
        public const string SegoePlug = "\ue921";
        public const string SegoeRadio = "\ue922";
        public const string SegoeSnowflake = "\ue923";
        public const string SiriusXM = "\ue924";
        public const string SoundCloud = "\ue925";
        public const string Spotify = "\ue926";
        public const string TheAlveMex = "\ue927";
        public const string Tidal = "\ue928";
        public const string Transparent = "\ue929";
        public const string TuneIn = "\ue92a";
    }
}
