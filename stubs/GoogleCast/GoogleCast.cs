// Stand-in for the GoogleCast package: plain sender/channel/model types; the CASTV2 (TLS + protobuf) link is not available here.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using GoogleCast.Channels;
using GoogleCast.Models.Media;
using GoogleCast.Models.Receiver;

namespace GoogleCast
{
    public interface IReceiver
    {
        string Id { get; }
        IPEndPoint IPEndPoint { get; }
    }

    public class Receiver : IReceiver
    {
        public string Id { get; set; }
        public string FriendlyName { get; set; }
        public IPEndPoint IPEndPoint { get; set; }
    }

    /// <summary>
    /// The Cast sender. This stand-in cannot open a CASTV2 connection: ConnectAsync throws
    /// NotSupportedException and the channels never receive a status.
    /// </summary>
    public class Sender
    {
        private readonly Dictionary<Type, IChannel> _channels = new Dictionary<Type, IChannel>();

        public Sender()
        {
            var receiverChannel = new ReceiverChannel();
            _channels[typeof(IReceiverChannel)] = receiverChannel;
            _channels[typeof(IMediaChannel)] = new MediaChannel();
        }

        public bool IsConnected => false;

        public TChannel GetChannel<TChannel>() where TChannel : IChannel
        {
            return (TChannel)_channels[typeof(TChannel)];
        }

        public Task ConnectAsync(IReceiver receiver)
        {
            throw new NotSupportedException("Google Cast is not available");
        }

        public Task<ReceiverStatus> LaunchAsync(IApplicationChannel applicationChannel)
        {
            throw new NotSupportedException("Google Cast is not available");
        }

        public void Disconnect()
        {
        }

        public void ClearPendingTasks()
        {
        }
    }
}

namespace GoogleCast.Channels
{
    public interface IChannel
    {
        string Namespace { get; }
    }

    public interface IApplicationChannel : IChannel
    {
        string ApplicationId { get; }
    }

    public interface IStatusChannel<TStatus> : IChannel
    {
        event EventHandler StatusChanged;

        TStatus Status { get; }
    }

    public interface IReceiverChannel : IStatusChannel<ReceiverStatus>
    {
        Task<ReceiverStatus> GetStatusAsync();
        Task<ReceiverStatus> EnsureConnectionAsync(string ns);
        Task<ReceiverStatus> StopAsync();
        Task<ReceiverStatus> SetIsMutedAsync(bool isMuted);
        Task<ReceiverStatus> SetVolumeAsync(float level);
    }

    public interface IMediaChannel : IStatusChannel<IEnumerable<MediaStatus>>, IApplicationChannel
    {
        Task<MediaStatus> GetStatusAsync();
        Task<MediaStatus> LoadAsync(MediaInformation media, bool autoPlay = true, params int[] activeTrackIds);
        Task<MediaStatus> QueueLoadAsync(string repeatMode, int startIndex, params QueueItem[] items);
        Task<MediaStatus> QueueUpdateAsync(int? currentItemId = null, int? jump = null, bool? shuffle = null, string repeatMode = null);
        Task<int[]> QueueGetItemIdsMessage();
        Task<QueueItem[]> QueueGetItemsMessage(int[] itemIds);
        Task<MediaStatus> PlayAsync();
        Task<MediaStatus> PauseAsync();
        Task<MediaStatus> StopAsync();
        Task<MediaStatus> SeekAsync(double seconds);
    }

    class ReceiverChannel : IReceiverChannel
    {
        public string Namespace => "urn:x-cast:com.google.cast.receiver";
        public event EventHandler StatusChanged { add { } remove { } }
        public ReceiverStatus Status => null;
        public Task<ReceiverStatus> GetStatusAsync() => throw new NotSupportedException("Google Cast is not available");
        public Task<ReceiverStatus> EnsureConnectionAsync(string ns) => throw new NotSupportedException("Google Cast is not available");
        public Task<ReceiverStatus> StopAsync() => throw new NotSupportedException("Google Cast is not available");
        public Task<ReceiverStatus> SetIsMutedAsync(bool isMuted) => throw new NotSupportedException("Google Cast is not available");
        public Task<ReceiverStatus> SetVolumeAsync(float level) => throw new NotSupportedException("Google Cast is not available");
    }

    class MediaChannel : IMediaChannel
    {
        public string Namespace => "urn:x-cast:com.google.cast.media";
        // The default media receiver application.
        public string ApplicationId => "CC1AD845";
        public event EventHandler StatusChanged { add { } remove { } }
        public IEnumerable<MediaStatus> Status => null;
        public Task<MediaStatus> GetStatusAsync() => throw new NotSupportedException("Google Cast is not available");
        public Task<MediaStatus> LoadAsync(MediaInformation media, bool autoPlay = true, params int[] activeTrackIds) => throw new NotSupportedException("Google Cast is not available");
        public Task<MediaStatus> QueueLoadAsync(string repeatMode, int startIndex, params QueueItem[] items) => throw new NotSupportedException("Google Cast is not available");
        public Task<MediaStatus> QueueUpdateAsync(int? currentItemId = null, int? jump = null, bool? shuffle = null, string repeatMode = null) => throw new NotSupportedException("Google Cast is not available");
        public Task<int[]> QueueGetItemIdsMessage() => throw new NotSupportedException("Google Cast is not available");
        public Task<QueueItem[]> QueueGetItemsMessage(int[] itemIds) => throw new NotSupportedException("Google Cast is not available");
        public Task<MediaStatus> PlayAsync() => throw new NotSupportedException("Google Cast is not available");
        public Task<MediaStatus> PauseAsync() => throw new NotSupportedException("Google Cast is not available");
        public Task<MediaStatus> StopAsync() => throw new NotSupportedException("Google Cast is not available");
        public Task<MediaStatus> SeekAsync(double seconds) => throw new NotSupportedException("Google Cast is not available");
    }
}

namespace GoogleCast.Models.Receiver
{
    public class Application
    {
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string StatusText { get; set; }
        public string TransportId { get; set; }
        public string SessionId { get; set; }
        public IEnumerable<Namespace> Namespaces { get; set; }
    }

    public class Namespace
    {
        public string Name { get; set; }
    }

    public class Volume
    {
        public float? Level { get; set; }
        public bool? IsMuted { get; set; }
    }

    public class ReceiverStatus
    {
        public IEnumerable<Application> Applications { get; set; }
        public Volume Volume { get; set; }
    }
}

namespace GoogleCast.Models.Media
{
    public enum MetadataType
    {
        GENERIC = 0,
        MOVIE = 1,
        TV_SHOW = 2,
        MUSIC_TRACK = 3,
        PHOTO = 4
    }

    public class Image
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// Metadata of a media item; the music fields are used for every type.
    /// </summary>
    public class MusicTrackMediaMetadata
    {
        public MetadataType MetadataType { get; set; }
        public string Title { get; set; }
        public string SongName { get; set; }
        public string AlbumName { get; set; }
        public string Artist { get; set; }
        public string AlbumArtist { get; set; }
        public string Composer { get; set; }
        public Image[] Images { get; set; }
    }

    public class MediaInformation
    {
        public string ContentId { get; set; }
        public string ContentType { get; set; }
        public double? Duration { get; set; }
        public MusicTrackMediaMetadata Metadata { get; set; }
    }

    public class QueueItem
    {
        public int? ItemId { get; set; }
        public MediaInformation Media { get; set; }
    }

    public class QueueData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string RepeatMode { get; set; }
        public bool? Shuffle { get; set; }
    }

    public class ExtendedMediaStatus
    {
        public string PlayerState { get; set; }
        public MediaInformation Media { get; set; }
    }

    public class MediaStatus
    {
        public long MediaSessionId { get; set; }
        public MediaInformation Media { get; set; }
        public QueueData QueueData { get; set; }
        public QueueItem[] QueueItems { get; set; }
        public int? CurrentItemId { get; set; }
        public double CurrentTime { get; set; }
        public ExtendedMediaStatus ExtendedStatus { get; set; }
        public string IdleReason { get; set; }
        public double PlaybackRate { get; set; }
        public string PlayerState { get; set; }
        public string RepeatMode { get; set; }
        public int SupportedMediaCommands { get; set; }
        public GoogleCast.Models.Receiver.Volume Volume { get; set; }
    }
}
