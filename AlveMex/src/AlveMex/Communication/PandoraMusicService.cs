namespace AlveMex.Communication
{
    /// <summary>
    /// The Pandora service of a Sonos account. It browses like any session-id service; its tracks
    /// take like/dislike feedback through the PandoraRadio source (SonosAVTransportService.SetFeedback).
    /// </summary>
    internal class PandoraMusicService : SonosMusicService
    {
        public PandoraMusicService(SonosDevice device, int id, string name, int type, string uri, string manifestUri, SonosAccount account = null)
            : base(device, id, name, type, uri, manifestUri, account)
        {
        }
    }
}
