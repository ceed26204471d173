namespace AlveMex.Upnp
{
    /// <summary>
    /// A DIDL-Lite item or container: the media object plus the track fields players show, and
    /// the Sonos radio fields (r:radioShowMd, r:streamContent, r:tiid).
    /// </summary>
    internal class UpnpMediaObject : MediaObject
    {
        public string Album { get; set; }
        public string AlbumArtUri { get; set; }
        public string Creator { get; set; }
        public string UpnpClass { get; set; }
        public string RadioShowMd { get; set; }
        public string StreamContent { get; set; }
        public string Tiid { get; set; }
    }
}
