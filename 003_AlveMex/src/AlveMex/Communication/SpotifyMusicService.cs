namespace AlveMex.Communication
{
    /// <summary>
    /// The Spotify service of a Sonos account, browsed through the service's SOAP API like the
    /// others.
    /// </summary>
    internal class SpotifyMusicService : SonosMusicService
    {
        public SpotifyMusicService(SonosDevice device, int id, string name, int type, string uri, string manifestUri, SonosAccount account = null)
            : base(device, id, name, type, uri, manifestUri, account)
        {
        }
    }
}
