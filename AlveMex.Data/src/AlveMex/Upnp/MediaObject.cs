/*
 * Declares a contract of read-write properties for one media entry (ids, parent id, title, icon
 * and resource URIs, selection state), plus the MediaType enum, whose first member, Unknown, is
 * its default value 0.
 */
using AlveMex.Data;

namespace AlveMex.Upnp
{
    public interface IMediaObject
    {
        MediaType MediaType { get; set; }
        FontSymbol FontIcon { get; set; }
        bool IsSelected { get; set; }
        string SourceVariable { get; set; }
        string Server { get; set; }
        string Id { get; set; }
        string ParentId { get; set; }
        string IconUri { get; set; }
        string Title { get; set; }
        string ResourceUri { get; set; }    
    }

    public enum MediaType
    {
        Unknown,
        Container,
        AudioTrack,
        AudioBroadcast,
        Image,
        Video,
        MjpegVideo
    }
}
