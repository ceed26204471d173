using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
   internal class HeosPlayer : IMediaRenderer, IMediaServer
   {
      /// <summary>
      /// Pseudo container id for this player's queue. CreateMediaItems branches on it, GetSources
      /// appends it as the last entry, and queue change events refresh it.
      /// </summary>
      private const string QueueID = "Q:0";

      public event EventHandler Connected;
      public event EventHandler<ServerChangedEventArgs> ServerChanged;
      public event EventHandler SelectionReset;

      /// <summary>
      /// Armed by the song path of InvokeMediaBrowserCommand and completed, then cleared, by
      /// event/player_queue_changed. It is null whenever no wait is pending, so queue events
      /// arriving at other times only refresh the view.
      /// </summary>
      private TaskCompletionSource<bool> _waitForQueueChangeTCS;

      public bool IsEventBrowser => false;
      public bool ResetContainerOnConnected => false;
      public string BaseUrl => null;
      public string CurrentContainer { get; set; }
      public string Id { get; }
      public string Ip { get; }
      public bool IsConnected => Owner.IsConnected;
      public string Model { get; }
      /// <summary>
      /// Combines the owner's name and the player id. It is used as the Server of source items and
      /// as the key of NowPlayingInfo.
      /// </summary>
      public string Name => Owner.Name + ":" + Id;
      public int NowPlayingSID { get; set; }
      public HeosClient Owner { get; }
      public string Playback { get; private set; }
      public string Room { get; }
      public TimeSpan TrackDuration { get; private set; }
      public TimeSpan TrackTime { get; private set; }
      public string Udn { get; private set; }

      /// <summary>
      /// Reads pid, ip, name and model from one player entry of the owner's JSON. A missing key
      /// casts to a null string instead of throwing.
      /// </summary>
      public HeosPlayer(HeosClient owner, JObject data)
      {
         Owner = owner;
         Id = (string)data["pid"];
         Ip = (string)data["ip"];
         Room = (string)data["name"];
         Model = (string)data["model"];
      }

      /// <summary>
      /// Splits at the first dot only. For example, "1024.abc.d" gives sid "1024" and cid "abc.d",
      /// while "5" gives sid "5" and a null cid. The id must not be null.
      /// </summary>
      private void GetHeosIdsFromMediaId(string mediaId, out string sid, out string cid)
      {
         var n = mediaId.IndexOf('.');
         sid = n != -1 ? mediaId.Substring(0, n) : mediaId;
         cid = n != -1 ? mediaId.Substring(n + 1, mediaId.Length - (n + 1)) : null;
      }

      public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
      {
         var items = MediaBrowserItemCollection.Create();
         // The queue branch leaves CurrentContainer unchanged, so GetNowPlaying keeps reporting
         // the last browsed source container.
         if (containerId == QueueID)
         {
            var responseQueue = await Owner.SendRequest($"heos://player/get_queue?pid={Id}", cancellationToken);
            var queue = responseQueue.Payload as JArray;
            foreach (var q in queue)
            {
               var item = new MediaObject();
               item.ParentId = containerId;
               item.Title = (string)q["song"];
               item.IconUri = (string)q["image_url"];
               item.MediaType = MediaType.AudioTrack;
               item.FontIcon = FontSymbol.icon_playing;
               item.Id = (string)q["qid"];
               // The "queue:" prefix and the qid kept as Id make InvokeMediaBrowserCommand answer
               // a click with play_queue for that queue position.
               item.ResourceUri = $"queue:{item.Id}";
               items.Items.Add(item);
            }
         }
         else
         {
            // Remembered for GetNowPlaying before the request, so it is set even if the browse
            // request then fails.
            CurrentContainer = containerId;
            GetHeosIdsFromMediaId(containerId, out var containerSid, out var containerCid);
            // For example, "1024.abc" becomes "sid=1024&cid=abc", and a top-level id "3" becomes
            // "sid=3".
            var target = containerCid != null
               ? $"sid={containerSid}&cid={containerCid}"
               : $"sid={containerSid}";

            var response = await Owner.SendRequest($"heos://browse/browse?{target}", 15000, true, cancellationToken);
            var payload = response.Payload as JArray;
            foreach (var n in payload)
            {
               // A missing name falls back to empty because Uri.UnescapeDataString throws on null.
               var title = (string)n["name"] ?? string.Empty;
               var item = new MediaObject();
               item.ParentId = containerId;
               item.Title = Uri.UnescapeDataString(title);
               // Icons are dropped only when browsing container "1024", the sid that the
               // now-playing switch names as local USB/DLNA media.
               item.IconUri = containerId != "1024" ? (string)n["image_url"] : null;

               var playable = (string)n["playable"] == "yes";
               var type = (string)n["type"] ?? string.Empty;

               // Three shapes are possible. An entry with a cid is a sub-container with id
               // "sid.cid", so it can be browsed again and split. An entry with a mid is a track
               // keyed by mid. Anything else is a container keyed by its own sid.
               var cid = (string)n["cid"];
               if (!string.IsNullOrEmpty(cid))
               {
                  item.MediaType = MediaType.Container;
                  item.FontIcon = FontSymbol.icon_library_album;
                  item.Id = containerSid + "." + cid;
                  // Only playable containers get a resource. For example, type "album" under sid
                  // 1024 with cid 7 gives "album:1024.7", and InvokeMediaBrowserCommand treats a
                  // non-empty container resource as "replace the queue with this container".
                  item.ResourceUri = playable ? type + ":" + item.Id : null;
               }
               else
               {
                  var mid = (string)n["mid"];
                  if (!string.IsNullOrEmpty(mid))
                  {
                     item.MediaType = MediaType.AudioTrack;
                     item.FontIcon = FontSymbol.icon_playing;
                     item.Id = mid;
                     // Tracks always get "type:mid", so a type of "song" or "station" decides
                     // which branch of InvokeMediaBrowserCommand handles the click.
                     item.ResourceUri = type + ":" + item.Id;
                  }
                  else
                  {
                     item.MediaType = MediaType.Container;
                     item.FontIcon = FontSymbol.icon_library_album;
                     item.Id = (string)n["sid"];
                     item.ResourceUri = playable ? type + ":" + item.Id : null;
                  }
               }

               items.Items.Add(item);
            }
         }
         return items;
      }

      /// <summary>
      /// Builds a stub without any request. ParentId is the text before the first dot, so "1024.7"
      /// has parent "1024", while an undotted id is its own parent.
      /// </summary>
      public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
      {
         var item = new MediaObject();
         item.Id = objectId;
         item.ParentId = objectId.Split('.')[0];
         return Task.FromResult<IMediaObject>(item);
      }

      public bool CanGoBack(string containerId)
      {
         // Only dotted ids, which lie below a source, can go back. Top-level sids and "Q:0" return
         // false.
         if (containerId != null && containerId.Contains('.'))
         {
            return true;
         }
         return false;
      }

      public bool CanReuseMediaItems()
      {
         return false;
      }

      public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
      {
         return "PlayNow";
      }

      /// <summary>
      /// Priority order is the last browsed container, then a nonzero now-playing sid, then the
      /// caller's info unchanged. A sid of -1, stored when now-playing media has no sid, also
      /// counts as nonzero.
      /// </summary>
      public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
      {
         if (!string.IsNullOrEmpty(CurrentContainer))
         {
            return new NowPlayingInfo(Name, CurrentContainer);
         }
         if (NowPlayingSID != 0)
         {
            return new NowPlayingInfo(Name, NowPlayingSID.ToString());
         }
         return info;
      }

      public async Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
      {
         const string RhapsodyName = "Rhapsody";

         var items = MediaBrowserItemCollection.Create();
         var response = await Owner.SendRequest("heos://browse/get_music_sources", cancellationToken);
         var arguments = response.Payload as JArray;
         // Each music source except the one named "Rhapsody" becomes a top-level container whose
         // Id and ResourceUri are its sid string.
         foreach (var n in arguments)
         {
            var title = (string)n["name"];

            if (title != RhapsodyName)
            {
               // Despite its name, this holds the source sid. GetSourceIcon parses it to pick an
               // icon.
               var type = (string)n["sid"];
               // image "image_url"
               var item = new MediaObject
               {
                  Title = title,
                  MediaType = MediaType.Container,
                  FontIcon = GetSourceIcon(type),
                  Server = Name,
                  Id = type,
                  ResourceUri = type,
               };

               items.Items.Add(item);
            }
         }

         // The queue entry has no ResourceUri and is always added, even when the source list is
         // empty.
         items.Items.Add(new MediaObject
         {
            Title = "Queue",
            MediaType = MediaType.Container,
            FontIcon = FontSymbol.icon_queue_music,
            Server = Name,
            Id = QueueID
         });

         return items;
      }

      /// <summary>
      /// Dispatches on the item's resource prefix; a prefix matching none of the three branches
      /// sends nothing. The item's ParentId is split into the sid and cid that the requests need.
      /// All requests use the owner's current cancellation token rather than one passed in.
      /// </summary>
      public async Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
      {
         var ct = Owner.CurrentCancellationToken;
         var resurceUri = item.ResourceUri;
         GetHeosIdsFromMediaId(item.ParentId, out var containerSid, out var containerCid);

         if (resurceUri.StartsWith("station:"))
         {
            // Aux inputs are played with play_input, and the parent id is sent unsplit as spid.
            if (item.Id.StartsWith("inputs/"))
            {
               await Owner.SendRequest($"heos://browse/play_input?pid={Id}&spid={item.ParentId}&input={item.Id}", ct);
            }
            else
            {
               // Other stations are streamed with the parent's sid and cid and the item id as mid.
               await Owner.SendRequest($"heos://browse/play_stream?pid={Id}&sid={containerSid}&cid={containerCid}&mid={item.Id}", ct);
            }
         }
         else if (resurceUri.StartsWith("song:"))
         {
            // A non-empty container resource means the container itself is playable. The queue is
            // then replaced by the whole container and playback starts at track. Otherwise only
            // this song is appended.
            if (!string.IsNullOrEmpty(container.ResourceUri))
            {
               // Clearing first makes the queue hold only this container, so the track index
               // passed to play_queue points into it.
               await Owner.SendRequest($"heos://player/clear_queue?pid={Id}", ct);

               // wait for "event/player_queue_changed"
               _waitForQueueChangeTCS = new TaskCompletionSource<bool>();
               // Armed before add_to_queue is sent, so a change event that arrives right after the
               // request is not missed.
               var waitForQueueChangeScb = _waitForQueueChangeTCS.Task;

               // Cancelling the token cancels whichever wait is current, so the await below
               // throws. The registration is released once the loop ends.
               using (ct.Register(() => _waitForQueueChangeTCS?.TrySetCanceled()))
               {
                  await Owner.SendRequest($"heos://browse/add_to_queue?pid={Id}&sid={containerSid}&cid={containerCid}&aid=3", ct);

                  // play_queue is sent only after event/player_queue_changed has arrived and the
                  // queue is no longer empty. Until then, or until cancellation, this call does
                  // not return.
                  while (true)
                  {
                     await waitForQueueChangeScb;
                     // Re-armed before get_queue is sent, because the event handler nulls the
                     // field. A change that arrives while get_queue is in flight then completes
                     // this new wait instead of being lost.
                     _waitForQueueChangeTCS = new TaskCompletionSource<bool>();
                     waitForQueueChangeScb = _waitForQueueChangeTCS.Task;
                     var queueResponse = await Owner.SendRequest($"heos://player/get_queue?pid={Id}", ct);
                     // An empty queue, for example after a late event from clear_queue, sends the
                     // loop back to wait for the next change.
                     if ((queueResponse.Payload as JArray)?.Count > 0)
                     {
                        break;
                     }
                  }
                  // Cleared so that later queue events touch no wait belonging to this call.
                  _waitForQueueChangeTCS = null;
               }
               await Owner.SendRequest($"heos://player/play_queue?pid={Id}&qid={track}", ct);
            }
            else
            {
               // Appends the single song by its mid to the current queue without starting playback
               // of the queue.
               await Owner.SendRequest($"heos://browse/add_to_queue?pid={Id}&sid={containerSid}&cid={containerCid}&mid={item.Id}&aid=4", ct);
            }
         }
         else if (resurceUri.StartsWith("queue:"))
         {
            await Owner.SendRequest($"heos://player/play_queue?pid={Id}&qid={item.Id}", ct);
         }
      }

      public bool KeepSelection()
      {
         return false;
      }

      public virtual void OnConnected(EventArgs e)
      {
         Connected?.Invoke(this, e);
      }

      /// <summary>
      /// Maps a source sid string to an icon. Unparsable text gives 0, and 0 or any unlisted sid
      /// falls back to the album icon.
      /// </summary>
      private FontSymbol GetSourceIcon(string source)
      {
         int.TryParse(source, out var sourceType);
         switch (sourceType)
         {
            case 1: return FontSymbol.Pandora;
            case 3: return FontSymbol.TuneIn;
            case 4: return FontSymbol.Spotify;
            case 5: return FontSymbol.Deezer;
            case 6: return FontSymbol.Napster;
            case 7: return FontSymbol.iHeartRadio;
            case 8: return FontSymbol.SiriusXM;
            case 9: return FontSymbol.SoundCloud;
            case 10: return FontSymbol.Tidal;
            case 13: return FontSymbol.Amazon;
            case 1024: return FontSymbol.icon_music_source_nas;
            case 1025: return FontSymbol.icon_music_source_heos_playlists;
            case 1026: return FontSymbol.icon_music_source_heos_history;
            case 1027: return FontSymbol.icon_music_source_heos_auxInputs;
            case 1028: return FontSymbol.icon_music_source_heos_favorites;
         }
         return FontSymbol.icon_library_album;
      }

      public void OnMessageReceived(string command, Dictionary<string, string> parameters, JToken payload, CancellationToken cancellationToken)
      {
         switch (command)
         {
            case "player/get_mute":
               // Stores "true"/"false", the same strings that SetAttribute accepts for mute.
               UpdateVariableValues(HeosAttribute.mute, parameters["state"] == "on" ? "true" : "false");
               break;

            case "player/get_now_playing_media":
               {
                  if (payload != null)
                  {
                     var playModes = string.Empty;
                     var playbackActions = string.Empty;
                     var sid = string.Empty;

                     // A missing sid becomes -1, which matches no case, so the source name stays
                     // empty.
                     var sourceType = (int?)payload["sid"] ?? -1;
                     switch (sourceType)
                     {
                        case 1: sid = "Pandora"; break;
                        case 2: sid = "Rhapsody"; break;
                        case 3: sid = "TuneIn"; break;
                        case 4: sid = "Spotify"; break;
                        case 5: sid = "Deezer"; break;
                        case 6: sid = "Napster"; break;
                        case 7: sid = "iHeartRadio"; break;
                        case 8: sid = "Sirius XM"; break;
                        case 9: sid = "Soundcloud"; break;
                        case 10: sid = "Tidal"; break;
                        case 11: sid = "Future service"; break;
                        case 12: sid = "Rdio"; break;
                        case 13: sid = "Amazon Music"; break;
                        case 14: sid = "Future service"; break;
                        case 15: sid = "Moodmix"; break;
                        case 16: sid = "Juke"; break;

                        case 1024: sid = "Local USB Media/ Local DLNA servers"; break;
                        case 1025: sid = "HEOS Playlists"; break;
                        case 1026: sid = "HEOS History"; break;
                        case 1027: sid = "HEOS aux inputs"; break;
                        case 1028: sid = "HEOS Favorites"; break;
                     }

                     var type = (string)payload["type"];
                     // Songs get every play mode and all five actions. Station actions depend on
                     // the source, and any other type leaves both lists empty.
                     if (type == "song")
                     {
                        playModes = "shuffle,repeat,repeatone";
                        playbackActions = "stop, pause, play, next, previous";
                     }
                     else if (type == "station")
                     {
                        switch (sourceType)
                        {
                           case 1: // Pandora
                           case 2: // Rhapsody
                           case 5: // Deezer
                           case 6: // Napster
                              playbackActions = "stop, pause, play, next";
                              break;
                           // The position of default does not matter; sids 13 and 16 still reach
                           // their own case.
                           default:
                              playbackActions = "stop, play";
                              break;
                           case 13: // Amazon Music
                           case 16: // Juke
                              playbackActions = "stop, pause, play, next, previous";
                              break;
                        }
                     }

                     UpdateVariableValues(HeosAttribute.source, sid);
                     UpdateVariableValues(HeosAttribute.station, (string)payload["station"]);
                     UpdateVariableValues(HeosAttribute.track, (string)payload["song"]);
                     UpdateVariableValues(HeosAttribute.album, (string)payload["album"]);
                     UpdateVariableValues(HeosAttribute.artist, (string)payload["artist"]);
                     UpdateVariableValues(HeosAttribute.albumart_url, (string)payload["image_url"]);
                     UpdateVariableValues(HeosAttribute.playback_actions, playbackActions);
                     UpdateVariableValues(HeosAttribute.play_modes, playModes);
                     // Set only when a payload is present. GetNowPlaying falls back to it when no
                     // container has been browsed.
                     NowPlayingSID = sourceType;
                  }
               }
               break;

            case "player/get_play_mode":
               // Removes the "on_" prefix, so "on_all" becomes "all", "on_one" becomes "one", and
               // "off" stays as it is. SetAttribute maps these values back.
               UpdateVariableValues(HeosAttribute.repeat, parameters["repeat"]?.Replace("on_", ""));
               UpdateVariableValues(HeosAttribute.shuffle, parameters["shuffle"]);
               break;

            case "player/get_play_state":
               // Playback also decides whether UpdateTrackTime advances the clock.
               Playback = parameters["state"];
               UpdateVariableValues(HeosAttribute.playback, Playback);
               break;

            case "player/get_volume":
               UpdateVariableValues(HeosAttribute.volume, parameters["level"]);
               break;

            case "event/player_now_playing_changed":
               // The event carries no media. The fetched details come back through the
               // get_now_playing_media case.
               Owner.SendRequestOnNewThread($"heos://player/get_now_playing_media?pid={Id}", cancellationToken);
               break;

            case "event/player_now_playing_progress":
               {
                  // Positions arrive in milliseconds. A missing key or a non-numeric value ends
                  // the update silently, and TrackTime may already have changed if only the
                  // duration fails to parse.
                  try
                  {
                     var prev = TrackTime;
                     TrackTime = TimeSpan.FromMilliseconds(int.Parse(parameters["cur_pos"]));
                     TrackDuration = TimeSpan.FromMilliseconds(int.Parse(parameters["duration"]));
                     // A position at or past the duration clears both values. A duration of 0
                     // always does, because 0 < 0 is false.
                     if (TrackTime < TrackDuration)
                     {
                        // The time is written only on a jump of more than one second. For example,
                        // a previous 1:05 and a new 1:05.4 write nothing, while a new 1:30 is
                        // written.
                        if (Math.Abs(TrackTime.TotalSeconds - prev.TotalSeconds) > 1)
                        {
                           // Below one hour the format is "m:ss", so 65000 ms shows "1:05". From
                           // one hour up it is "h:mm:ss", so 3725000 ms shows "1:02:05".
                           UpdateVariableValues(HeosAttribute.track_time, TrackTime.ToString(TrackTime.Hours > 0 ? "h\\:mm\\:ss" : "m\\:ss"));
                        }
                        UpdateVariableValues(HeosAttribute.track_duration, TrackDuration.ToString(TrackDuration.Hours > 0 ? "h\\:mm\\:ss" : "m\\:ss"));
                     }
                     else
                     {
                        UpdateVariableValues(HeosAttribute.track_time, string.Empty);
                        UpdateVariableValues(HeosAttribute.track_duration, string.Empty);
                     }
                  }
                  catch
                  {
                  }
               }
               break;

            case "event/player_queue_changed":
               // Clears the wait of InvokeMediaBrowserCommand, then completes it, so a wait that
               // its continuation arms at once is kept. The queue view is refreshed on every
               // change either way.
               var waitForQueueChangeTCS = _waitForQueueChangeTCS;
               if (waitForQueueChangeTCS != null)
               {
                  _waitForQueueChangeTCS = null;
                  waitForQueueChangeTCS.TrySetResult(true);
               }
               OnUpdated(QueueID);
               break;

            case "event/player_state_changed":
               // Same effect as the get_play_state response, so state changes from either source
               // keep the UpdateTrackTime gate current.
               Playback = parameters["state"];
               UpdateVariableValues(HeosAttribute.playback, Playback);
               break;

            case "event/player_volume_changed":
               UpdateVariableValues(HeosAttribute.volume, parameters["level"]);
               // Volume events also carry mute, normalized to the same "true"/"false" strings.
               UpdateVariableValues(HeosAttribute.mute, parameters["mute"] == "on" ? "true" : "false");
               break;

            case "event/repeat_mode_changed":
               UpdateVariableValues(HeosAttribute.repeat, parameters["repeat"]?.Replace("on_", ""));
               break;

            case "event/shuffle_mode_changed":
               UpdateVariableValues(HeosAttribute.shuffle, parameters["shuffle"]);
               break;
         }
      }

      /// <summary>
      /// Raises ServerChanged asking listeners to reopen the given container. Queue change events
      /// use it to reopen QueueID.
      /// </summary>
      public virtual void OnUpdated(string containerId)
      {
         ServerChanged?.Invoke(this, new ServerChangedEventArgs(ServerAction.OpenContainer, containerId));
      }

      /// <summary>
      /// Turns an attribute write into a request for this player. Feedback and mute accept only the
      /// listed values, and unlisted attributes throw NotSupportedException. Playback, repeat,
      /// shuffle and volume pass other values through unchecked.
      /// </summary>
      public async Task SetAttribute(HeosAttribute attribute, string value, CancellationToken cancellationToken)
      {
         switch (attribute)
         {
            case HeosAttribute.feedback:
               if (value == "thumbs_up")
               {
                  await Owner.SendRequest($"heos://browse/set_service_option?sid=1&option=11&pid={Id}", cancellationToken);
               }
               else if (value == "thumbs_down")
               {
                  await Owner.SendRequest($"heos://browse/set_service_option?sid=1&option=12&pid={Id}", cancellationToken);
               }
               else
               {
                  throw new NotSupportedException();
               }
               break;

            case HeosAttribute.mute:
               if (value == "true")
               {
                  await Owner.SendRequest($"heos://player/set_mute?pid={Id}&state=on", cancellationToken);
               }
               else if (value == "false")
               {
                  await Owner.SendRequest($"heos://player/set_mute?pid={Id}&state=off", cancellationToken);
               }
               else
               {
                  throw new NotSupportedException();
               }
               break;

            case HeosAttribute.playback:
               if (value == "next")
               {
                  await Owner.SendRequest($"heos://player/play_next?pid={Id}", cancellationToken);
               }
               else if (value == "previous")
               {
                  await Owner.SendRequest($"heos://player/play_previous?pid={Id}", cancellationToken);
               }
               else
               {
                  // Any other value is sent as the play state, for example "play", "pause" or
                  // "stop".
                  await Owner.SendRequest($"heos://player/set_play_state?pid={Id}&state={value}", cancellationToken);
               }
               break;

            case HeosAttribute.repeat:
               if (value == "all")
               {
                  await Owner.SendRequest($"heos://player/set_play_mode?pid={Id}&repeat=on_all", cancellationToken);
               }
               else if (value == "one")
               {
                  await Owner.SendRequest($"heos://player/set_play_mode?pid={Id}&repeat=on_one", cancellationToken);
               }
               else
               {
                  // Other values such as "off" are sent unchanged. "all" and "one" get back the
                  // "on_" prefix that OnMessageReceived strips.
                  await Owner.SendRequest($"heos://player/set_play_mode?pid={Id}&repeat={value}", cancellationToken);
               }
               break;

            case HeosAttribute.shuffle:
               await Owner.SendRequest($"heos://player/set_play_mode?pid={Id}&shuffle={value}", cancellationToken);
               break;

            case HeosAttribute.volume:
               await Owner.SendRequest($"heos://player/set_volume?pid={Id}&level={value}", cancellationToken);
               break;

            default:
               throw new NotSupportedException();
         }
      }

      public void UpdateMediaItems(MediaBrowserItemCollection items)
      {
      }

      public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
      {
         return Task.FromResult(0);
      }

      /// <summary>
      /// Each call adds one second while playing and below the duration. Progress events later
      /// correct any drift through their one-second jump check.
      /// </summary>
      public void UpdateTrackTime()
      {
         if (Playback == "play" && TrackTime < TrackDuration)
         {
            TrackTime = TrackTime.Add(TimeSpan.FromSeconds(1d));
            UpdateVariableValues(HeosAttribute.track_time, TrackTime.ToString(TrackTime.Hours > 0 ? "h\\:mm\\:ss" : "m\\:ss"));
         }
      }

      /// <summary>
      /// Writes the value to every owner variable bound to this player id and attribute; if none
      /// match, nothing happens. Cast requires every entry of Owner.Variables to be a HeosVariable.
      /// </summary>
      private void UpdateVariableValues(HeosAttribute attribute, string value)
      {
         var query = Owner.Variables.Cast<HeosVariable>().Where(x => x.Identifier == Id && x.Attribute == attribute);
         foreach (var item in query)
         {
            item.SetVariable(value);
         }
      }
   }
}
