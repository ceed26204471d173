/*
 * Adapts a Home Assistant media player entity to the app's renderer and media-browser interfaces.
 * Attribute values from the entity are turned into view variables through TryGetCustomAttribute
 * and RefreshVariables. Edits made in the view flow back through SetVariableFromView, which maps
 * each attribute and value to a media_player service call. Browsing sends
 * media_player/browse_media over the owner's WebSocket connection. Each browsed item carries a
 * "type|id" identifier, which InvokeMediaBrowserCommand splits again to play it. Sonos players get
 * extra handling: a grouping dialog, and queue-based playback of containers on the group
 * coordinator.
 */
using AlveMex.Data;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class HAMediaPlayerEntity : HAEntity, IMediaRenderer, IMediaServer
    {
        /// <inheritdoc />
        public string Name
        {
            // Joins the owner's name and the entity id with a dot; with no owner the result is
            // just "." followed by the entity id.
            get { return (Owner?.Name) + "." + EntityId; }
        }
        
        /// <summary>
        /// Reads the supported_features bit mask from the entity attributes. A missing attribute
        /// becomes 0, so no HasFlag test passes and the player reports no optional features.
        /// </summary>
        public HAMediaPlayerFeatures SupportedFeatures
        {
            get { return (HAMediaPlayerFeatures)((int?)Attributes["supported_features"]).GetValueOrDefault(); }
        }

        public HAMediaPlayerEntity(string entityId) : base(entityId)
        {
        }

        /// <summary>
        /// Formats a position or duration in seconds for display, keeping the hours part only when
        /// it is needed. For example, 125 gives "2:05" and 3725 gives "1:02:05". Null input yields
        /// null, so a missing attribute shows as an empty value rather than "0:00".
        /// </summary>
        private string ConvertSecondsToString(double? seconds)
        {
            if (seconds == null)
                return null;
            var t = TimeSpan.FromSeconds(seconds.Value);
            return seconds >= 3600 ? t.ToString(@"h\:mm\:ss") : t.ToString(@"m\:ss");
        }

        /// <summary>
        /// Shows a device picker for Sonos grouping and applies the difference as sonos.unjoin and
        /// sonos.join calls, with id as the master of the group. The method is async void and is
        /// started without being awaited from SetVariableFromView. Any exception is therefore shown
        /// as a toast here rather than passed to the caller. The cancellation token is captured
        /// before the dialog opens, so the service calls that follow use it.
        /// </summary>
        private async void EditGroup(string id)
        {
            var cancellationToken = Owner.CurrentCancellationToken;
            try
            {
                // Only players whose sonos_group attribute is a non-empty array are offered. Their
                // entity ids are matched against device ids, so the picker lists only devices that
                // are known both as entities and in the owner's data.
                var availableUdns = Owner.Entities.Values.OfType<HAMediaPlayerEntity>()
                    .Where(x => x.GetSonosGroups() != null).Select(x => x.EntityId).ToArray();
                var d = Owner.Data.Devices.Where(x => availableUdns.Contains(x.Id)).ToArray();
                var selectedUdns = GetSonosGroups();
                var currentlySelected = Owner.Data.Devices.Where(x => selectedUdns.Contains(x.Id)).ToArray();
                var newSelected = await DeviceService.Current.AppManager.SelectDevices(d, currentlySelected);
                // Players that were grouped but are no longer selected are unjoined first. Every
                // selected player that is not yet in the group of id is then joined to it.
                if (newSelected != currentlySelected)
                {
                    foreach (var i in currentlySelected)
                        if (!newSelected.Contains(i))
                        {
                            var e = (HAMediaPlayerEntity)Owner.Entities[i.Id];
                            await CallService("sonos", "unjoin", e.EntityId, null, cancellationToken);
                        }

                    foreach (var i in newSelected)
                    {
                        var e = (HAMediaPlayerEntity)Owner.Entities[i.Id];
                        // Skips the join call for players whose sonos_group already lists the
                        // master, so re-selecting an existing member sends no call for it.
                        if (!e.GetSonosGroups().Contains(id))
                        {
                            await CallService("sonos", "join", e.EntityId, new Dictionary<string, JToken> { { "master", id } }, cancellationToken);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DeviceService.Current.DisplayToast(e.Message);
            }
        }

        /// <summary>
        /// Return null if not sonos cast.
        /// </summary>
        public string[] GetSonosGroups()
        {
            // Returns null both when the attribute is absent and when it is an empty array.
            // Callers test for null to decide whether a player takes part in Sonos grouping, and
            // the first element is used as the group coordinator.
            if (Attributes?["sonos_group"] is JArray { Count: > 0 } g)
            {
                return g.ToObject<string[]>();
            }

            return null;
        }

        /// <summary>
        /// Translates the feature bit mask into the command names the view offers. The same names
        /// are matched in the "command" branch of SetVariableFromView. Some flags add several
        /// commands: volume step adds VolumeUp and VolumeDown, and turn-on adds both PowerOn and
        /// PowerToggle. The Repeat and Shuffle names are offered here but have no case in that
        /// "command" switch.
        /// </summary>
        private string[] GetSupportedMediaCommands()
        {
            var ans = new List<string>();
            var feature = SupportedFeatures;
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_NEXT_TRACK)) ans.Add("SkipForward");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_PREVIOUS_TRACK)) ans.Add("SkipBackward");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_STOP)) ans.Add("Stop");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_PAUSE)) ans.Add("Pause");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_PLAY)) ans.Add("Play");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_VOLUME_MUTE)) ans.Add("Mute");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_VOLUME_STEP)) { ans.Add("VolumeUp");ans.Add("VolumeDown"); }

            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_TURN_OFF)) ans.Add("PowerOff");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_TURN_ON))
            {
                ans.Add("PowerOn");
                ans.Add("PowerToggle");
            }

            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_CLEAR_PLAYLIST)) ans.Add("ClearPlaylist");
            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_REPEAT_SET))
            {
                ans.Add("RepeatAll");
                ans.Add("RepeatOff");
                ans.Add("RepeatOne");
            }

            if (feature.HasFlag(HAMediaPlayerFeatures.SUPPORT_SHUFFLE_SET))
            {
                ans.Add("ShuffleOff");
                ans.Add("ShuffleOn");
            }

            return ans.ToArray();
        }

        /// <summary>
        /// Splits a media_channel string into a channel number and a name, using the last opening
        /// parenthesis. For example, "News (5)" gives name "News" and channel "5", and "A (B) (7)"
        /// gives name "A (B)" and channel "7". Without a parenthesis the whole string becomes the
        /// channel and the name is null. A null or empty input gives null for both.
        /// </summary>
        private void ParseTvChannel(string mediaChannel, out string tvChannel, out string tvChannelName)
        {
            if (!string.IsNullOrEmpty(mediaChannel))
            {
                var index = mediaChannel.LastIndexOf("(");
                if (index != -1)
                {
                    tvChannelName = mediaChannel.Substring(0, index).Trim();
                    tvChannel = mediaChannel.Substring(index + 1).Trim(')');
                    return;
                }

                tvChannel = mediaChannel;
                tvChannelName = null;
                return;
            }

            tvChannel = null;
            tvChannelName = null;
        }

        /// <summary>
        /// While the player is playing, the displayed position is advanced locally instead of
        /// waiting for a new state from the server.
        /// </summary>
        public override void RefreshVariables()
        {
            base.RefreshVariables();
            if (State == "playing")
            {
                var updatedAt = (DateTime?)Attributes?["media_position_updated_at"];
                var mediaPosition = (double?)Attributes["media_position"];
                if (updatedAt != null && mediaPosition != null)
                {
                    // The current position is the reported position, plus the time elapsed since
                    // media_position_updated_at, plus the unit system's clock offset. For example,
                    // 100 s reported 5 s ago with a zero offset gives 105, shown as "1:45".
                    var withOffset = mediaPosition.Value +
                                     DateTime.Now.Subtract(updatedAt.Value)
                                         .TotalSeconds + UnitSystem.ClockOffset;

                    foreach (var v in Variables)
                        if (v.Attribute == "media_position_time")
                        {
                            v.SetVariable(ConvertSecondsToString(withOffset));
                        }
                }
            }
        }

        /// <summary>
        /// Maps an edit from the view to a media_player service call for this entity. Unknown
        /// attributes, and unknown state or command values, throw NotSupportedException.
        /// </summary>
        public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
        {
            switch (variable.Attribute)
            {
                case "state":
                    switch (value)
                    {
                        case "off":
                            await CallService("turn_off", cancellationToken);
                            break;
                        case "on":
                            await CallService("turn_on", cancellationToken);
                            break;
                        case "paused":
                            await CallService("media_pause", cancellationToken);
                            break;
                        case "playing":
                            await CallService("media_play", cancellationToken);
                            break;
                        case "stopped":
                            await CallService("media_stop", cancellationToken);
                            break;
                        default:
                            throw new NotSupportedException();
                    }

                    break;
                case "media_position_time":
                {
                    // Seeking is refused before any parsing when the feature mask lacks
                    // SUPPORT_SEEK.
                    if (!SupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_SEEK))
                        throw new Exception("This player does not support seek.");
                    // Parses "s", "m:ss" or "h:mm:ss" by reading the parts from the right. For
                    // example, "1:02:05" reverses to [05, 02, 1], which gives 5 + 2·60 + 1·3600 =
                    // 3725 seconds. Parts beyond the third are ignored, and a non-numeric part
                    // makes int.Parse throw.
                    var parts = value.Split(':').Reverse().ToArray();
                    var seconds = int.Parse(parts[0]);
                    if (parts.Length > 1) seconds += int.Parse(parts[1]) * 60;
                    if (parts.Length > 2) seconds += int.Parse(parts[2]) * 3600;
                    await CallService("media_seek", new Dictionary<string, JToken>
                    {
                        {"seek_position", seconds}
                    }, cancellationToken);
                }
                    break;
                case "command":
                    switch (value)
                    {
                        case "SkipForward":
                            await CallService("media_next_track", cancellationToken);
                            break;
                        case "SkipBackward":
                            await CallService("media_previous_track", cancellationToken);
                            break;
                        case "Pause":
                            await CallService("media_pause", cancellationToken);
                            break;
                        case "Play":
                            await CallService("media_play", cancellationToken);
                            break;
                        case "Stop":
                            await CallService("media_stop", cancellationToken);
                            break;
                        case "VolumeDown":
                            await CallService("volume_down", cancellationToken);
                            break;
                        case "VolumeUp":
                            await CallService("volume_up", cancellationToken);
                            break;
                        case "PowerOn":
                            await CallService("turn_on", cancellationToken);
                            break;
                        case "PowerOff":
                            await CallService("turn_off", cancellationToken);
                            break;
                        case "Mute":
                            // Toggles mute by sending the opposite of the current is_volume_muted
                            // value. A missing attribute counts as not muted, so true is sent.
                            var mute = !((bool?)Attributes["is_volume_muted"]).GetValueOrDefault();
                            await CallService("volume_mute", new Dictionary<string, JToken>
                            {
                                { "is_volume_muted", mute }
                            }, cancellationToken);
                            break;
                        case "ClearPlaylist":
                            await CallService("clear_playlist", cancellationToken);
                            break;
                        case "PowerToggle":
                            // PowerToggle is offered only for SUPPORT_TURN_ON in
                            // GetSupportedMediaCommands, but it maps to the generic toggle
                            // service.
                            await CallService("toggle", cancellationToken);
                            break;
                        default:
                            throw new NotSupportedException();
                    }

                    break;
                case "repeat":
                    await CallService("repeat_set", new Dictionary<string, JToken>
                    {
                        { "repeat", value }
                    }, cancellationToken);
                    break;
                case "shuffle":
                    // The value must parse as a boolean ("true" or "false", case-insensitive),
                    // otherwise bool.Parse throws before any call is made.
                    await CallService("shuffle_set", new Dictionary<string, JToken>
                    {
                        { "shuffle", bool.Parse(value) }
                    }, cancellationToken);
                    break;
                case "is_volume_muted":
                    await CallService("volume_mute", new Dictionary<string, JToken>
                    {
                        { "is_volume_muted", bool.Parse(value) }
                    }, cancellationToken);
                    break;
                case "volume_level":
                    // The value is sent as parsed by double.Parse with the current culture, with
                    // no range check here.
                    await CallService("volume_set", new Dictionary<string, JToken>
                    {
                        { "volume_level", double.Parse(value) }
                    }, cancellationToken);
                    break;
                case "source":
                    await CallService("select_source", new Dictionary<string, JToken>
                    {
                        { "source", value }
                    }, cancellationToken);
                    break;
                case "group_command":
                    // The variable's entity id becomes the group master. The call is not awaited,
                    // so this method returns before the dialog closes.
                    EditGroup(variable.EntityId);
                    break;
                case "sound_mode":
                    await CallService("select_sound_mode", new Dictionary<string, JToken>
                    {
                        { "sound_mode", value }
                    }, cancellationToken);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only the seek position and the two action attributes report false; every other attribute
        /// reports true. The action attributes have no lasting value, since TryGetCustomAttribute
        /// yields null for them. The position is recomputed by RefreshVariables.
        /// </summary>
        protected override bool ShouldUpdateVariableDuringSet(string attribute)
        {
            if (attribute == "media_position_time")
                return false;
            if (attribute == "group_command" || attribute == "command")
                return false;
            return true;
        }

        /// <summary>
        /// Supplies derived values for view attributes that do not exist on the entity as-is. Each
        /// listed name returns true even when its value is null. Any other name returns false with
        /// a null value.
        /// </summary>
        protected override bool TryGetCustomAttribute(string attribute, out object value)
        {
            switch (attribute)
            {
                case "media_duration_time":
                    value = ConvertSecondsToString((double?)Attributes["media_duration"]);
                    return true;
                case "media_position_time":
                    value = ConvertSecondsToString((double?)Attributes["media_position"]);
                    return true;
                case "media_source_hr":
                    // Prefers the app name and falls back to the source attribute when app_name is
                    // missing.
                    value = (string)Attributes?["app_name"] ?? (string)Attributes["source"];
                    return true;
                case "entity_picture":
                    value = GetAbsoluteUrl((string)Attributes["entity_picture"]);
                    return true;
                case "supported_media_commands":
                    value = GetSupportedMediaCommands();
                    return true;
                case "tvChannel":
                    ParseTvChannel((string)Attributes["media_channel"], out var tvChannel, out _);
                    value = tvChannel;
                    return true;
                case "tvChannelName":
                {
                    ParseTvChannel((string)Attributes["media_channel"], out _, out var tvChannelName);
                    value = tvChannelName;
                    return true;
                }
                // The action attributes always read as null, so the view shows no current value
                // for them.
                case "group_command":
                case "command":
                    value = null;
                    return true;
            }

            value = null;
            return false;
        }

        #region IMediaRenderer

        /// <inheritdoc />
        public bool IsConnected => Owner?.IsConnected ?? false;

        /// <inheritdoc />
        public event EventHandler Connected;

        /// <inheritdoc />
        public virtual void OnConnected(EventArgs e)
        {
            Connected?.Invoke(this, e);
        }

        #endregion

        #region IMediaServer

        /// <inheritdoc />
        public event EventHandler SelectionReset;

        /// <inheritdoc />
        public event EventHandler<ServerChangedEventArgs> ServerChanged;

        /// <inheritdoc />
        public bool IsEventBrowser => false;

        /// <inheritdoc />
        public bool ResetContainerOnConnected => false;

        
        /// <summary>
        /// Every item click in the browser is treated as the PlayNow command, whatever the server
        /// or container.
        /// </summary>
        public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
        {
            return "PlayNow";
        }

        /// <inheritdoc />
        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
        {
            return info;
        }

        /// <inheritdoc />
        public bool CanGoBack(string containerId)
        {
            return false;
        }

        /// <inheritdoc />
        public bool CanReuseMediaItems()
        {
            return false;
        }

        /// <inheritdoc />
        public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            // Browses one level of the player's media tree. A null or empty containerId requests
            // the root. Any other containerId must be a "type|id" string as built below, split at
            // its first "|".
            var lite = MediaBrowserItemCollection.Create();
            var message = new JObject
            {
                { "type", "media_player/browse_media" },
                { "entity_id", EntityId }
            };
            if (!string.IsNullOrEmpty(containerId))
            {
                var index = containerId.IndexOf("|");
                var mediaContentType = containerId.Substring(0, index);
                var mediaContentId = containerId.Substring(index + 1);
                message.Add("media_content_type", mediaContentType);
                message.Add("media_content_id", mediaContentId);
            }

            var result = await Owner.SendWebSocketCommand(message, cancellationToken);
            if (result["children"] is JArray array)
                foreach (JObject o in array)
                {
                    // The Id packs the content type and content id with "|" so that they can be
                    // split again later. ResourceUri holds the string form of can_play, which
                    // InvokeMediaBrowserCommand compares with bool.TrueString.
                    var item = new MediaObject
                    {
                        Title = (string)o["title"],
                        ParentId = containerId,
                        Id = (string)o["media_content_type"] + "|" + (string)o["media_content_id"],
                        IconUri = GetAbsoluteUrl((string)o["thumbnail"]),
                        ResourceUri = o["can_play"]?.ToString()
                    };

                    // A missing can_expand field makes this explicit bool cast throw, ending the
                    // whole listing.
                    var canExpand = (bool)o["can_expand"];
                    // AudioTrack is the default type for classes that do not set one, such as
                    // album or app. It matters only for items that cannot expand.
                    var type = MediaType.AudioTrack;
                    switch ((string)o[("media_class")])
                    {
                        case "contributing_artist":
                        case "artist":
                        case "composer":
                            item.FontIcon = FontSymbol.Person;
                            break;
                        case "album":
                            item.FontIcon = FontSymbol.Album;
                            break;
                        case "genre":
                            item.FontIcon = FontSymbol.category;
                            break;
                        case "track":
                        case "music":
                            item.FontIcon = FontSymbol.MusicNote;
                            type = MediaType.AudioTrack;
                            break;
                        case "playlist":
                            item.FontIcon = FontSymbol.queue_music;
                            break;
                        case "directory":
                            item.FontIcon = FontSymbol.Folder;
                            break;
                        case "video":
                            item.FontIcon = FontSymbol.Movie;
                            type = MediaType.Video;
                            break;
                        case "image":
                            item.FontIcon = FontSymbol.image;
                            type = MediaType.Image;
                            break;
                        case "app":
                            item.FontIcon = FontSymbol.smart_display;
                            break;
                        default:
                            // Unknown classes get a folder icon when they can be expanded and a
                            // display icon otherwise.
                            item.FontIcon = canExpand ? FontSymbol.Folder : FontSymbol.smart_display;
                            break;
                    }

                    // Expandability overrides the class, so an expandable item is always a
                    // Container even when its class is video or image.
                    item.MediaType = canExpand ? MediaType.Container : type;

                    lite.Items.Add(item);
                }

            return lite;
        }

        /// <inheritdoc />
        public async Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            // Plays either the whole container, when the container itself is playable, or the
            // single clicked item. In both cases the "type|id" identifier is split at its first
            // "|".
            var cancellationToken = Owner.CurrentCancellationToken;
            var useContainer = container?.ResourceUri == bool.TrueString;
            var id = useContainer ? container.Id : item.Id;
            var index = id.IndexOf("|");
            var mediaContentType = id.Substring(0, index);
            var mediaContentId = id.Substring(index + 1);
            // The first entry of sonos_group is treated as the coordinator that owns the play
            // queue.
            var sonosGroupCoordinator = GetSonosGroups()?.FirstOrDefault();
            // For a Sonos group, the queue is cleared, each child of the container is enqueued in
            // browse order, and then queue playback starts at position track − 1. For example,
            // track 3 starts at queue position 2. This path needs a non-null children array in the
            // browse result.
            if (useContainer && sonosGroupCoordinator != null)
            {
                await CallService("clear_playlist", cancellationToken);
                var message = new JObject
                {
                    { "type", "media_player/browse_media" },
                    { "entity_id", EntityId },
                    { "media_content_type", mediaContentType },
                    { "media_content_id", mediaContentId }
                };
                var result = (JObject)await Owner.SendWebSocketCommand(message, cancellationToken);
                var array = result["children"] as JArray;
                foreach (var i in array)
                {
                    var mc_type = (string)i["media_content_type"];
                    var mc_id = (string)i["media_content_id"];
                    await CallService("play_media", new Dictionary<string, JToken>
                    {
                        { "media_content_type", mc_type },
                        { "media_content_id", mc_id },
                        { "enqueue", true }
                    }, cancellationToken);
                }
                await CallService("sonos", "play_queue", sonosGroupCoordinator, new Dictionary<string, JToken>
                {
                    { "queue_position", track - 1 },
                }, cancellationToken);
            }
            else
            {
                await CallService("play_media", new Dictionary<string, JToken>
                {
                    { "media_content_type", mediaContentType },
                    { "media_content_id", mediaContentId }
                }, cancellationToken);

                // Without a Sonos queue, the container is started from its first track and then
                // skipped forward track − 1 times. For example, track 3 sends two media_next_track
                // calls, and a track of 1 or less sends none.
                if (useContainer)
                {
                    for (var i = 1; i < track; i++)
                        await CallService("media_next_track", cancellationToken);
                }
            }
        }

        /// <inheritdoc />
        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            // Builds an object that carries only the requested id, without querying the player.
            return Task.FromResult<IMediaObject>(new MediaObject()
            {
                Id = objectId
            });
        }

        /// <inheritdoc />
        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        /// <inheritdoc />
        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            // Scroll updates are not needed because CreateMediaItems already loads a whole level
            // at once.
            return Task.FromResult(0);
        }

        /// <inheritdoc />
        public async Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            // The sources are the root level of the browse tree. Each one is tagged with this
            // player's Name as its server.
            var sources = await CreateMediaItems(null, cancellationToken);
            foreach (var source in sources.Items)
                source.Server = Name;
            return sources;
        }

        #endregion
    }
}
