/*
 * Wraps one Google Cast receiver reached through a GoogleCast Sender. It acts both as a renderer,
 * publishing device state into the GoogleCastVariable list, and as a browser that exposes the
 * playback queue and the UPnP media servers. Connecting goes through one semaphore and pulls
 * status once. After that, the StatusChanged events of the receiver and media channels push each
 * change into the variables. Media status is cached with a timestamp so the playback position can
 * be projected forward between events. SetAttribute turns attribute/value string pairs into
 * channel calls, connecting first if needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GoogleCast;
using GoogleCast.Channels;
using GoogleCast.Models.Media;
using GoogleCast.Models.Receiver;
using AlveMex.Upnp;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Implements both IMediaRenderer and IMediaServer, so the same instance controls playback and
    /// feeds the media browser.
    /// </summary>
    class GoogleCastDevice : IMediaRenderer, IMediaServer
    {
        /// <summary>
        /// Lets only one ConnectAsync run at a time. IsConnecting also reads its count, so a count
        /// of zero means an attempt is in progress.
        /// </summary>
        private readonly SemaphoreSlim _connectSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Lets only one RefreshStatusAsync run at a time, so overlapping refreshes cannot send
        /// status requests side by side.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Disconnect sets this and each connect attempt clears it. The catch in ConnectAsync reads
        /// it so that a failed attempt calls Disconnect only if no disconnect already ran during
        /// that attempt.
        /// </summary>
        private bool _disconnectExecuted;
        /// <summary>
        /// Last known media status, built by merging partial updates from the same media session.
        /// It is null when the receiver reports no media, and the browser's queue container reads
        /// it as a sign that media is present.
        /// </summary>
        private MediaStatus _mediaStatus;
        /// <summary>
        /// Local clock time of the last media status event, whether or not that event carried a
        /// status. UpdatePlaybackTimeVariables uses it to project the position forward.
        /// </summary>
        private DateTime _mediaStatusTimestamp;
        private Sender _sender;

        private const string UpnpMediaServersId = "UpnpMediaServers";

        /// <summary>
        /// Both channels are fetched from the sender on each access instead of being stored.
        /// _sender is assigned only in the constructor.
        /// </summary>
        private IMediaChannel MediaChannel => _sender.GetChannel<IMediaChannel>();
        private IReceiverChannel ReceiverChannel => _sender.GetChannel<IReceiverChannel>();

        public bool HasViewSubscribers
        {
            get
            {
                // Returns true at the first variable that has subscribers. An empty Variables list
                // gives false.
                foreach (var variable in Variables)
                {
                    if (variable.HasSubscribers)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public string Host { get; set; }
        public string Id { get; }

        public bool IsConnected => _sender.IsConnected;

        public bool IsConnecting => _connectSemaphore.CurrentCount == 0;

        public string Name => Id;
        public int Port { get; set; }

        public List<GoogleCastVariable> Variables { get; }

        /// <summary>
        /// Subscribes to both channel events once, here. Reconnects reuse the same Sender, so these
        /// handlers stay attached for the object's whole life.
        /// </summary>
        public GoogleCastDevice(string deviceId)
        {
            Id = deviceId;
            Variables = new List<GoogleCastVariable>();
            _sender = new Sender();
            ReceiverChannel.StatusChanged += OnReceiverChannelStatusChanged;
            MediaChannel.StatusChanged += OnMediaChannelStatusChanged;
        }

        /// <summary>
        /// Fire-and-forget wrapper. Every exception from ConnectAsync is swallowed, including the
        /// one for a missing Host, so callers learn the result only through IsConnected or the
        /// Connected event.
        /// </summary>
        public async void Connect()
        {
            try
            {
                await ConnectAsync();
            }
            catch
            {
            }
        }

        private async Task ConnectAsync()
        {
            // Checked before the semaphore is taken, so this exception leaves the lock untouched
            // and skips the variable reset in the finally block.
            if (string.IsNullOrEmpty(Host))
            {
                throw new Exception("The Cast Host not been set");
            }

            await _connectSemaphore.WaitAsync();
            try
            {
                // Cleared on every attempt, even an early return, so a Disconnect from an earlier
                // session cannot stop the cleanup of a new attempt that fails.
                _disconnectExecuted = false;
                // Returns early when already connected. The finally block still releases the
                // semaphore.
                if (IsConnected)
                {
                    return;
                }

                var receiver = new Receiver
                {
                    Id = Id,
                    IPEndPoint = new IPEndPoint(IPAddress.Parse(Host), Port)
                };
                await _sender.ConnectAsync(receiver);
                // The initial status pull runs while the connect lock is still held, so Connected
                // is raised only after that pull has finished.
                await RefreshStatusAsync();
                OnConnected(EventArgs.Empty);
            }
            catch
            {
                // Disconnects with clearPendingTasks false, swallows any error from that, and then
                // rethrows the original failure to the caller.
                if (!_disconnectExecuted)
                {
                    try
                    {
                        Disconnect(false);
                    }
                    catch
                    {
                    }
                }
                throw;
            }
            finally
            {
                // Runs on early return, on success and on failure. Whenever the sender ends up not
                // connected, every variable is reset so no stale values stay published.
                _connectSemaphore.Release();
                if (!IsConnected)
                {
                    ResetVariableValues();
                }
            }
        }

        /// <summary>
        /// Durations from one hour up get an hour field: 125 gives "2:05" and 3725 gives "1:02:05".
        /// </summary>
        private string ConvertSecondsToString(double seconds)
        {
            var timespan = TimeSpan.FromSeconds(seconds);
            // The "h" specifier is only the hours part of the TimeSpan and drops whole days, so
            // 90000 seconds (1 day 1 hour) gives "1:00:00".
            if (seconds >= 3600)
            {
                return timespan.ToString(@"h\:mm\:ss");
            }
            else
            {
                return timespan.ToString(@"m\:ss");
            }
        }

        /// <summary>
        /// The flag is set before anything else, so it is recorded even if the sender throws. All
        /// errors are swallowed. Callers pass false only on the connect-failure path, which keeps
        /// pending tasks.
        /// </summary>
        public void Disconnect(bool clearPendingTasks = true)
        {
            _disconnectExecuted = true;
            try
            {
                _sender.Disconnect();
                if (clearPendingTasks)
                {
                    _sender.ClearPendingTasks();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposal does only a full disconnect that also clears pending tasks.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// Returns true when any running application lists a namespace equal to the channel's
        /// namespace. It returns false when Applications is null or no namespace matches.
        /// </summary>
        private bool IsChannelConnected(IChannel channel, ReceiverStatus receiverStatus)
        {
            if (receiverStatus.Applications != null)
            {
                foreach (var app in receiverStatus.Applications)
                {
                    foreach (var ns in app.Namespaces)
                    {
                        if (ns.Name == channel.Namespace)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Merges or replaces the cached media status, then republishes the media and time
        /// variables. An update for the same session that is not IDLE is merged field by field. A
        /// first status, a new session id or an IDLE state replaces the cache. A missing status
        /// clears it.
        /// </summary>
        private void OnMediaChannelStatusChanged(object sender, EventArgs e)
        {
            var mediaStatus = MediaChannel.Status?.FirstOrDefault();
            // Set before the null check, so even an event without a status restarts the clock used
            // for time projection.
            _mediaStatusTimestamp = DateTime.Now;
            if (mediaStatus != null)
            {
                if (_mediaStatus != null && mediaStatus.MediaSessionId == _mediaStatus?.MediaSessionId && mediaStatus.PlayerState != "IDLE")
                {
                    if (mediaStatus.Media != null)
                    {
                        // Updates within a session may leave out metadata. The previous metadata
                        // is copied forward so the artist and title variables are not blanked.
                        if (mediaStatus.Media.Metadata == null)
                        {
                            mediaStatus.Media.Metadata = _mediaStatus.Media?.Metadata;
                        }
                        _mediaStatus.Media = mediaStatus.Media;
                    }
                    // Null queue data or queue items in an update keep the cached values instead
                    // of clearing them.
                    if (mediaStatus.QueueData != null)
                    {
                        _mediaStatus.QueueData = mediaStatus.QueueData;
                    }
                    if (mediaStatus.QueueItems != null)
                    {
                        _mediaStatus.QueueItems = mediaStatus.QueueItems;
                    }
                    // Scalar fields are always overwritten with whatever the update carries.
                    _mediaStatus.CurrentItemId = mediaStatus.CurrentItemId;
                    _mediaStatus.CurrentTime = mediaStatus.CurrentTime;
                    _mediaStatus.ExtendedStatus = mediaStatus.ExtendedStatus;
                    _mediaStatus.IdleReason = mediaStatus.IdleReason;
                    _mediaStatus.MediaSessionId = mediaStatus.MediaSessionId;
                    _mediaStatus.PlaybackRate = mediaStatus.PlaybackRate;
                    _mediaStatus.PlayerState = mediaStatus.PlayerState;
                    _mediaStatus.RepeatMode = mediaStatus.RepeatMode;
                    _mediaStatus.SupportedMediaCommands = mediaStatus.SupportedMediaCommands;
                    _mediaStatus.Volume = mediaStatus.Volume;
                }
                else
                {
                    _mediaStatus = mediaStatus;
                    // For a new status without Media, the media from ExtendedStatus is used
                    // instead, when it has any.
                    if (_mediaStatus.Media == null && _mediaStatus?.ExtendedStatus?.Media != null)
                    {
                        _mediaStatus.Media = _mediaStatus.ExtendedStatus.Media;
                    }
                }
            }
            else
            {
                _mediaStatus = null;
            }
            // Both updates run after every media event, so the time variable is recomputed from
            // the new CurrentTime and timestamp.
            UpdateMediaStatusVariables();
            UpdatePlaybackTimeVariables();
        }

        private void OnReceiverChannelStatusChanged(object sender, EventArgs e)
        {
            UpdateReceiverStatusVariables(ReceiverChannel.Status);
        }

        /// <summary>
        /// Fire-and-forget wrapper that swallows all refresh errors.
        /// </summary>
        public async void RefreshStatus()
        {
            try
            {
                await RefreshStatusAsync();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the cached receiver status and asks the device only when there is none. Media
        /// status is requested only when none is cached and a running application exposes the media
        /// namespace. EnsureConnectionAsync opens that namespace before the request is sent.
        /// </summary>
        private async Task RefreshStatusAsync()
        {
            await _refreshSemaphore.WaitAsync();
            try
            {
                var receiverStatus = ReceiverChannel.Status;
                if (receiverStatus == null)
                {
                    receiverStatus = await ReceiverChannel.GetStatusAsync();
                }
                var mediaStatus = MediaChannel.Status?.FirstOrDefault();
                if (mediaStatus == null && IsChannelConnected(MediaChannel, receiverStatus))
                {
                    await ReceiverChannel.EnsureConnectionAsync(MediaChannel.Namespace);
                    await MediaChannel.GetStatusAsync();
                }
            }
            finally
            {
                _refreshSemaphore.Release();
            }
        }

        private void ResetVariableValues()
        {
            foreach (var variable in Variables)
            {
                variable.ResetVariable();
            }
        }

        /// <summary>
        /// Connects first if needed, and connect errors propagate. Unknown attributes or values
        /// throw NotSupportedException. Malformed values throw from bool.Parse, int.Parse or
        /// float.Parse.
        /// </summary>
        public async Task SetAttribute(GoogleCastAttribute attribute, string value)
        {
            if (!IsConnected)
            {
                await ConnectAsync();
            }
            switch (attribute)
            {
                case GoogleCastAttribute.PlaybackStatus:
                    // Takes the uppercase player-state strings that UpdateMediaStatusVariables
                    // publishes for PlaybackStatus. NEXT and PREVIOUS become queue jumps of +1 and
                    // −1.
                    if (value == "PLAYING")
                    {
                        await MediaChannel.PlayAsync();
                    }
                    else if (value == "PAUSED")
                    {
                        await MediaChannel.PauseAsync();
                    }
                    else if (value == "STOPPED")
                    {
                        await MediaChannel.StopAsync();
                    }
                    else if (value == "NEXT")
                    {
                        await MediaChannel.QueueUpdateAsync(jump: 1);
                    }
                    else if (value == "PREVIOUS")
                    {
                        await MediaChannel.QueueUpdateAsync(jump: -1);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                    break;
                case GoogleCastAttribute.PlaybackShuffle:
                    await MediaChannel.QueueUpdateAsync(shuffle: bool.Parse(value));
                    break;
                case GoogleCastAttribute.PlaybackRepeat:
                    // The repeat mode string is passed to the channel unchanged.
                    await MediaChannel.QueueUpdateAsync(repeatMode: value);
                    break;
                // These names match the strings published in the SupportedMediaCommands variable.
                // Both PowerToggle and PowerOff call StopAsync on the receiver channel, not on the
                // media channel.
                case GoogleCastAttribute.MediaCommand:
                    if (value == "Play")
                    {
                        await MediaChannel.PlayAsync();
                    }
                    else if (value == "Pause")
                    {
                        await MediaChannel.PauseAsync();
                    }
                    else if (value == "Stop")
                    {
                        await MediaChannel.StopAsync();
                    }
                    else if (value == "PowerToggle" || value == "PowerOff")
                    {
                        await ReceiverChannel.StopAsync();
                    }
                    else if (value == "SkipForward")
                    {
                        await MediaChannel.QueueUpdateAsync(jump: 1);
                    }
                    else if (value == "SkipBackward")
                    {
                        await MediaChannel.QueueUpdateAsync(jump: -1);
                    }
                    else if (value == "RepeatAll")
                    {
                        await MediaChannel.QueueUpdateAsync(repeatMode: "REPEAT_ALL");
                    }
                    else if (value == "RepeatOff")
                    {
                        await MediaChannel.QueueUpdateAsync(repeatMode: "REPEAT_OFF");
                    }
                    else if (value == "RepeatOne")
                    {
                        await MediaChannel.QueueUpdateAsync(repeatMode: "REPEAT_SINGLE");
                    }
                    else if (value == "ShuffleOff")
                    {
                        await MediaChannel.QueueUpdateAsync(shuffle: false);
                    }
                    else if (value == "ShuffleOn")
                    {
                        await MediaChannel.QueueUpdateAsync(shuffle: true);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                    break;
                case GoogleCastAttribute.PlaybackTime:
                    // The parts are reversed so that index 0 is always seconds. For example,
                    // "1:02:05" gives ["05","02","1"], which is 5 + 2×60 + 1×3600 = 3725. "45"
                    // alone gives 45. Parts beyond the third are ignored.
                    var timeValues = value.Split(new[] { ':' }).Reverse().ToArray();
                    var timeInSeconds = int.Parse(timeValues[0]);
                    if (timeValues.Length > 1)
                    {
                        timeInSeconds += int.Parse(timeValues[1]) * 60;
                    }
                    if (timeValues.Length > 2)
                    {
                        timeInSeconds += int.Parse(timeValues[2]) * 3600;
                    }
                    await MediaChannel.SeekAsync(timeInSeconds);
                    break;
                case GoogleCastAttribute.Mute:
                    await ReceiverChannel.SetIsMutedAsync(bool.Parse(value));
                    break;
                case GoogleCastAttribute.Volume:
                    // float.Parse uses the current culture, so the decimal separator the value
                    // needs depends on that culture.
                    await ReceiverChannel.SetVolumeAsync(float.Parse(value));
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// True only when every bit of command is set in supportedCommands. For a single flag, that
        /// means the flag is present.
        /// </summary>
        private bool SupportsCommand(GoogleCastCommand supportedCommands, GoogleCastCommand command)
        {
            return (supportedCommands & command) == command;
        }

        /// <summary>
        /// Reads the clock, so each call while PLAYING returns a newer position. For example,
        /// CurrentTime 10 recorded 4 s ago gives "0:14". In any other state the stored time is
        /// shown, and with no media status the variable is reset.
        /// </summary>
        public void UpdatePlaybackTimeVariables()
        {
            foreach (var variable in Variables)
            {
                if (variable.Attribute == GoogleCastAttribute.PlaybackTime)
                {
                    if (_mediaStatus != null)
                    {
                        var currentTime = _mediaStatus.CurrentTime;
                        if (_mediaStatus?.PlayerState == "PLAYING")
                        {
                            currentTime += DateTime.Now.Subtract(_mediaStatusTimestamp).TotalSeconds;
                        }
                        variable.SetVariable(ConvertSecondsToString(currentTime));
                    }
                    else
                    {
                        variable.ResetVariable();
                    }
                }
            }
        }

        private void UpdateMediaStatusVariables()
        {
            // Reads the field once, so every case in the loop works from the same status object.
            var mediaStatus = _mediaStatus;
            var musicMetadata = mediaStatus?.Media?.Metadata;
            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case GoogleCastAttribute.AudioTrackDataArtist:
                        // Falls back from Artist to AlbumArtist to Composer. The title falls back
                        // from SongName to Title.
                        var artist = musicMetadata?.Artist ?? musicMetadata?.AlbumArtist ?? musicMetadata?.Composer;
                        variable.SetVariable(artist);
                        break;
                    case GoogleCastAttribute.AudioTrackDataAlbum:
                        variable.SetVariable(musicMetadata?.AlbumName);
                        break;
                    case GoogleCastAttribute.AudioTrackDataTitle:
                        var title = musicMetadata?.SongName ?? musicMetadata?.Title;
                        variable.SetVariable(title);
                        break;
                    case GoogleCastAttribute.AudioTrackDataAlbumArtUri:
                        variable.SetVariable(musicMetadata?.Images?.FirstOrDefault()?.Url);
                        break;
                    case GoogleCastAttribute.AudioTrackDataDuration:
                        // Uses the same m:ss or h:mm:ss format as the playback time. The value is
                        // null when the duration is unknown.
                        variable.SetVariable(mediaStatus?.Media?.Duration != null ? ConvertSecondsToString(mediaStatus.Media.Duration.Value) : null);
                        break;
                    case GoogleCastAttribute.PlaybackRepeat:
                        variable.SetVariable(mediaStatus?.RepeatMode);
                        break;
                    case GoogleCastAttribute.PlaybackShuffle:
                        // The nullable bool is lowercased, for example True becomes "true". It is
                        // null when there is no queue data.
                        variable.SetVariable(mediaStatus?.QueueData?.Shuffle?.ToString().ToLower());
                        break;
                    case GoogleCastAttribute.PlaybackStatus:
                        // A connected receiver with no media shows STOPPED. When disconnected, the
                        // value is null.
                        if (mediaStatus == null && IsConnected)
                        {
                            variable.SetVariable("STOPPED");
                        }
                        else
                        {
                            variable.SetVariable(mediaStatus?.PlayerState);
                        }
                        break;
                    case GoogleCastAttribute.SupportedMediaCommands:
                        // Play and Stop are always offered, and Pause only with its support flag.
                        // With queue data, all repeat, shuffle and SkipBackward commands are
                        // offered. SkipForward is offered too, except under REPEAT_OFF or
                        // REPEAT_SINGLE when the current item is the last queue item. For example,
                        // items 1,2,3 with current item 3 give no SkipForward.
                        if (mediaStatus != null)
                        {
                            var commands = new List<string>();
                            var supportedCommands = (GoogleCastCommand)mediaStatus.SupportedMediaCommands;
                            if (SupportsCommand(supportedCommands, GoogleCastCommand.CMD_SUPPORT_PAUSE))
                            {
                                commands.Add("Pause");
                            }
                            commands.Add("Play");
                            if (mediaStatus.QueueData != null)
                            {
                                commands.Add("RepeatAll");
                                commands.Add("RepeatOff");
                                commands.Add("RepeatOne");
                                commands.Add("ShuffleOff");
                                commands.Add("ShuffleOn");
                                commands.Add("SkipBackward");
                                if (mediaStatus.RepeatMode == "REPEAT_OFF" || mediaStatus.RepeatMode == "REPEAT_SINGLE")
                                {
                                    if (mediaStatus.CurrentItemId != mediaStatus?.QueueItems?.LastOrDefault()?.ItemId)
                                    {
                                        commands.Add("SkipForward");
                                    }
                                }
                                else
                                {
                                    commands.Add("SkipForward");
                                }
                            }
                            else
                            {
                                // Without queue data, the choice depends only on the support
                                // flags. RepeatOff is offered when either repeat flag is present.
                                var hasRepeatAll = SupportsCommand(supportedCommands, GoogleCastCommand.CMD_SUPPORT_QUEUE_REPEAT_ALL);
                                var hasRepeatOne = SupportsCommand(supportedCommands, GoogleCastCommand.CMD_SUPPORT_QUEUE_REPEAT_ONE);
                                if (hasRepeatAll)
                                {
                                    commands.Add("RepeatAll");
                                }
                                if (hasRepeatAll || hasRepeatOne)
                                {
                                    commands.Add("RepeatOff");
                                }
                                if (hasRepeatOne)
                                {
                                    commands.Add("RepeatOne");
                                }
                                if (SupportsCommand(supportedCommands, GoogleCastCommand.CMD_SUPPORT_QUEUE_PREV))
                                {
                                    commands.Add("SkipBackward");
                                }
                                if (SupportsCommand(supportedCommands, GoogleCastCommand.CMD_SUPPORT_QUEUE_NEXT))
                                {
                                    commands.Add("SkipForward");
                                }
                            }

                            commands.Add("Stop");

                            variable.SetVariable(commands.ToArray());
                        }
                        else
                        {
                            variable.ResetVariable();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Mute is published as lowercase "true" or "false". Source is the display name of the
        /// first running application. Volume falls back to 0 when no level is reported.
        /// </summary>
        private void UpdateReceiverStatusVariables(ReceiverStatus receiverStatus)
        {
            foreach (var variable in Variables)
            {
                var attribute = variable.Attribute;
                switch (attribute)
                {
                    case GoogleCastAttribute.Mute:
                        variable.SetVariable(receiverStatus?.Volume?.IsMuted?.ToString().ToLower());
                        break;
                    case GoogleCastAttribute.AudioTrackDataSource:
                        variable.SetVariable(receiverStatus?.Applications?.FirstOrDefault()?.DisplayName);
                        break;
                    case GoogleCastAttribute.Volume:
                        variable.SetVariable((double)((receiverStatus?.Volume?.Level.HasValue == true) ? (receiverStatus.Volume.Level.Value) : 0));
                        break;
                }
            }
        }

        public event EventHandler Connected;

        public virtual void OnConnected(EventArgs e)
        {
            // Copies the delegate to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate.
            var handler = Connected;
            handler?.Invoke(this, e);
        }

        public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
        {
            // Always returns "PlayNow", whatever the server or container.
            return "PlayNow";
        }

        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
        {
            // Returns the info unchanged.
            return info;
        }

        public Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            // Builds two fixed top-level containers: the queue under id "Q:0" and the media server
            // list under UpnpMediaServersId. Both use this device's Name as their server.
            var sources = MediaBrowserItemCollection.Create();
            sources.Items.Add(new MediaObject { Title = "Queue", MediaType = MediaType.Container, FontIcon = Data.FontSymbol.MusicNote, Server = Name, Id = "Q:0" });
            sources.Items.Add(new MediaObject { Title = "Media Servers", Server = Name, MediaType = MediaType.Container, FontIcon = Data.FontSymbol.network_hub, Id = UpnpMediaServersId });
            return Task.FromResult(sources);
        }

        public async Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            // For UPnP servers, first launches the default media receiver application if it is not
            // running. An audio track then loads every audio track in its container as a queue.
            // Any other item loads on its own. For the queue container, the selected item becomes
            // the current queue item. Other servers get no action.
            var cancellationToken = DeviceService.Current.StopCancellationToken;
            if (server is UpnpMediaServer1)
            {
                // Counts as launched when any running application's AppId equals the media
                // channel's ApplicationId. A missing status or application list counts as not
                // launched.
                var isLaunched = ReceiverChannel.Status?.Applications?.Where(x => x.AppId == MediaChannel.ApplicationId)?.Any() == true;
                if (!isLaunched)
                {
                    await _sender.LaunchAsync(MediaChannel);
                }
                if (item.MediaType == MediaType.AudioTrack)
                {
                    var mediaServer = server as UpnpMediaServer1;
                    if (mediaServer != null)
                    {
                        var mediaItems = await mediaServer.CreateMediaItemsAlt(container.Id, cancellationToken);
                        var mediaQueue = new List<QueueItem>();
                        foreach (var mediaItem in mediaItems.Items)
                        {
                            var upnpItem = (UpnpMediaObject)mediaItem;
                            // Only audio tracks are queued. Other items in the container are
                            // skipped.
                            if (upnpItem.MediaType == MediaType.AudioTrack)
                            {
                                var mediaInformation = new MediaInformation { ContentId = upnpItem.ResourceUri };
                                var musicM = new MusicTrackMediaMetadata { Title = upnpItem.Title, AlbumName = upnpItem.Album, Artist = upnpItem.Creator };
                                if (!string.IsNullOrEmpty(upnpItem.AlbumArtUri))
                                {
                                    musicM.Images = new Image[] { new Image { Url = upnpItem.AlbumArtUri } };
                                }
                                musicM.MetadataType = MetadataType.MUSIC_TRACK;
                                mediaInformation.Metadata = musicM;
                                mediaQueue.Add(new QueueItem { Media = mediaInformation });
                            }
                        }
                        // Keeps the current repeat mode, or null when there is no media status. It
                        // passes track - 1 as the start index.
                        await MediaChannel.QueueLoadAsync(_mediaStatus?.RepeatMode, track - 1, mediaQueue.ToArray());
                        return;
                    }
                }
                {
                    // Loads a single item. Metadata is always a music-track object, but its
                    // MetadataType follows the item type: audio track or broadcast gives
                    // MUSIC_TRACK with album and artist, image gives PHOTO, video gives TV_SHOW,
                    // and anything else gives GENERIC.
                    var upnpItem = item as UpnpMediaObject;
                    var mediaInformation = new MediaInformation { ContentId = upnpItem.ResourceUri };
                    var musicM = new MusicTrackMediaMetadata { Title = upnpItem.Title };
                    if (!string.IsNullOrEmpty(upnpItem.AlbumArtUri))
                    {
                        musicM.Images = new Image[] { new Image { Url = upnpItem.AlbumArtUri } };
                    }
                    switch (upnpItem.MediaType)
                    {
                        case MediaType.AudioTrack:
                        case MediaType.AudioBroadcast:
                            musicM.AlbumName = upnpItem.Album;
                            musicM.Artist = upnpItem.Creator;
                            musicM.MetadataType = MetadataType.MUSIC_TRACK;
                            break;
                        case MediaType.Image:
                            musicM.MetadataType = MetadataType.PHOTO;
                            break;
                        case MediaType.Video:
                            musicM.MetadataType = MetadataType.TV_SHOW;
                            break;
                        default:
                            musicM.MetadataType = MetadataType.GENERIC;
                            break;
                    }
                    mediaInformation.Metadata = musicM;
                    await MediaChannel.LoadAsync(mediaInformation);
                }
            }
            else if (container.Id == "Q:0")
            {
                // Queue item ids come from CreateMediaItems for "Q:0". The id is parsed back to an
                // int and passed to QueueUpdateAsync.
                await MediaChannel.QueueUpdateAsync(int.Parse(item.Id));
            }
        }

        public event EventHandler SelectionReset;
        public event EventHandler<ServerChangedEventArgs> ServerChanged;

        public bool IsEventBrowser => false;
        public bool ResetContainerOnConnected => false;

        public bool CanGoBack(string containerId)
        {
            // The queue and media server list are top-level containers, so there is no back step
            // from them.
            if (containerId == "Q:0" || containerId == UpnpMediaServersId)
            {
                return false;
            }
            return true;
        }

        public bool CanReuseMediaItems()
        {
            return false;
        }

        /// <summary>
        /// For the server list, each UPnP server becomes a container with root id "0", owned by
        /// that server's Name. For the queue, item ids are fetched first and then the items, both
        /// cancelable. The result is empty when no media status is cached. Any other container id
        /// throws InvalidOperationException.
        /// </summary>
        public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            if (containerId == UpnpMediaServersId)
            {
                var directories = MediaBrowserItemCollection.Create();
                var servers = await UpnpMediaServers.GetServers(cancellationToken);
                foreach (var server in servers)
                {
                    directories.Items.Add(new MediaObject { Title = server.FriendlyName, ParentId = UpnpMediaServersId, Id = "0", Server = server.Name, MediaType = MediaType.Container, FontIcon = Data.FontSymbol.playlist_music, IconUri = server.IconUrl });
                }
                return directories;
            }
            else if (containerId == "Q:0")
            {
                var mediaObjects = MediaBrowserItemCollection.Create();
                if (_mediaStatus != null)
                {
                    var ids = await MediaChannel.QueueGetItemIdsMessage().WithCancellation(cancellationToken);
                    var queue = await MediaChannel.QueueGetItemsMessage(ids).WithCancellation(cancellationToken);
                    foreach (var item in queue)
                    {
                        var song = item.Media?.Metadata;
                        // Music tracks get the playlist icon and everything else the video icon.
                        // All queue entries are still typed as AudioTrack.
                        var icon = (song != null && song.MetadataType == MetadataType.MUSIC_TRACK) ? Data.FontSymbol.add_to_playlist : Data.FontSymbol.Video;
                        mediaObjects.Items.Add(new MediaObject { Title = song?.Title, ParentId = "Q:0", Id = item.ItemId?.ToString(), MediaType = MediaType.AudioTrack, FontIcon = icon, IconUri = song?.Images?.FirstOrDefault()?.Url });
                    }
                }
                return mediaObjects;
            }
            throw new InvalidOperationException();
        }

        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            // Does no lookup and returns an object that carries only the requested id.
            return Task.FromResult<IMediaObject>(new MediaObject { Id = objectId });
        }

        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount,CancellationToken cancellationToken)
        {
            // Completes at once without changing the items.
            return Task.FromResult(0);
        }
    }
}
