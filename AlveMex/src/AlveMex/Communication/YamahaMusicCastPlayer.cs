/*
 * Exposes one zone of a shared YamahaMusicCast receiver as both a browsable media server and a
 * renderer. RefreshStatus copies the zone's getStatus JSON into the device-facing properties, and
 * UpdatePlayerProperties then derives the player_* values from them and from the receiver's
 * NetUsbInfo and TunerInfo, so it must run after RefreshStatus. Which source type Input belongs to
 * decides which receiver data each converter reads. Browsing goes GetSources → CreateMediaItems →
 * UpdateMediaItemsOnScroll. Queue and NetUsb lists are first filled with "Loading..." placeholders
 * and then filled in pages of 8. InvokeMediaBrowserCommand later acts on an item according to the
 * prefix of its ResourceUri, and Receiver.PlayerMenuLayer holds the current NetUsb list depth
 * shared by CreateMediaItems, CanGoBack and GetMediaObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Upnp;
using AlveMex.Communication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
	/// <summary>
	/// One instance per zone; ZoneID selects the zone on the shared Receiver and forms part of
	/// Name.
	/// </summary>
	class YamahaMusicCastPlayer : IMediaServer, IMediaRenderer
	{
		#region Remote command properties

		public bool IsEventBrowser => false;

		public bool ResetContainerOnConnected => false;


		/// <summary>
		/// Set by RefreshStatus from the zone's getStatus response. The JSON names serve
		/// serialization; null reference values are left out, but value types such as Volume are
		/// always written, including the -1 marker.
		/// </summary>
		[JsonProperty("power", NullValueHandling = NullValueHandling.Ignore)]
		public string Power { get; private set; }

		[JsonProperty("volume", NullValueHandling = NullValueHandling.Ignore)]
		public int Volume { get; private set; }

		/// <summary>
		/// Only overwritten when the response carries actual_volume, so it keeps its previous value
		/// otherwise.
		/// </summary>
		[JsonProperty("actual_volume", NullValueHandling = NullValueHandling.Ignore)]
		public double VolumeDecibel { get; private set; }

		[JsonProperty("mute", NullValueHandling = NullValueHandling.Ignore)]
		public string Mute { get; private set; }

		[JsonProperty("max_volume", NullValueHandling = NullValueHandling.Ignore)]
		public int MaxVolume { get; private set; }

		/// <summary>
		/// Bass and Treble hold half the raw tone_control value, e.g. a raw 5 becomes 2.5.
		/// </summary>
		[JsonProperty("bass", NullValueHandling = NullValueHandling.Ignore)]
		public double Bass { get; private set; }

		[JsonProperty("treble", NullValueHandling = NullValueHandling.Ignore)]
		public double Treble { get; private set; }

		[JsonProperty("input", NullValueHandling = NullValueHandling.Ignore)]
		public string Input { get; private set; }

		[JsonProperty("distribution_enable", NullValueHandling = NullValueHandling.Ignore)]
		public string DistributionEnable { get; private set; }

		[JsonProperty("sound_program", NullValueHandling = NullValueHandling.Ignore)]
		public string SoundProgram { get; private set; }

		[JsonProperty("clear_voice", NullValueHandling = NullValueHandling.Ignore)]
		public string ClearVoice { get; private set; }

		[JsonProperty("link_control", NullValueHandling = NullValueHandling.Ignore)]
		public string LinkControl { get; private set; }

		[JsonProperty("link_audio_delay", NullValueHandling = NullValueHandling.Ignore)]
		public string LinkAudioDelay { get; private set; }

		[JsonProperty("disable_flags", NullValueHandling = NullValueHandling.Ignore)]
		public string DisableFlags { get; private set; }

		/// <summary>
		/// Nullable and, like the other Main-only fields, assigned only when ZoneID is "Main".
		/// </summary>
		[JsonProperty("pure_direct", NullValueHandling = NullValueHandling.Ignore)]
		public bool? PureDirect { get; private set; }

		[JsonProperty("surr_decoder_type", NullValueHandling = NullValueHandling.Ignore)]
		public string SurroundDecoderType { get; private set; }

		#endregion
		#region Alvemex local command properties

		/// <summary>
		/// The player_* values are computed by UpdatePlayerProperties and serialized under these
		/// names alongside the device fields.
		/// </summary>
		[JsonProperty("player_album", NullValueHandling = NullValueHandling.Ignore)]
		public string player_album { get; private set; }

		[JsonProperty("player_albumart_url", NullValueHandling = NullValueHandling.Ignore)]
		public string player_albumart_url { get; private set; }

		[JsonProperty("player_artist", NullValueHandling = NullValueHandling.Ignore)]
		public string player_artist { get; private set; }

		[JsonProperty("player_feedback", NullValueHandling = NullValueHandling.Ignore)]
		public string player_feedback { get; private set; }

		[JsonProperty("player_mute", NullValueHandling = NullValueHandling.Ignore)]
		public string player_mute { get; private set; }

		[JsonProperty("player_play_modes", NullValueHandling = NullValueHandling.Ignore)]
		public string player_play_modes { get; private set; }

		[JsonProperty("player_playback", NullValueHandling = NullValueHandling.Ignore)]
		public string player_playback { get; private set; }

		[JsonProperty("player_playback_actions", NullValueHandling = NullValueHandling.Ignore)]
		public string player_playback_actions { get; private set; }

		[JsonProperty("player_power", NullValueHandling = NullValueHandling.Ignore)]
		public string player_power { get; private set; }

		[JsonProperty("player_repeat", NullValueHandling = NullValueHandling.Ignore)]
		public string player_repeat { get; private set; }

		[JsonProperty("player_shuffle", NullValueHandling = NullValueHandling.Ignore)]
		public string player_shuffle { get; private set; }

		[JsonProperty("player_source", NullValueHandling = NullValueHandling.Ignore)]
		public string player_source { get; private set; }

		[JsonProperty("player_track", NullValueHandling = NullValueHandling.Ignore)]
		public string player_track { get; private set; }

		[JsonProperty("player_volume", NullValueHandling = NullValueHandling.Ignore)]
		public string player_volume { get; private set; }

		#endregion
		/// <summary>
		/// Reads Input, Volume, MaxVolume, Mute and Power, so call it after RefreshStatus and after
		/// the receiver has refreshed NetUsbInfo and TunerInfo.
		/// </summary>
		public void UpdatePlayerProperties()
		{
			player_album = ZoneAlbumConverter();
			player_albumart_url = ZoneAlbumArtUrlConverter();
			player_artist = ZoneArtistConverter();

			// Feedback, repeat and shuffle are copied from NetUsbInfo whatever the current source
			// is, unlike album, artist and track, which depend on the source type.
			player_feedback = Receiver.NetUsbInfo.netusb_feedback;
			player_mute = Mute;
			player_play_modes = ZonePlayModesConverter();
			player_playback = ZonePlaybackReadConverter();
			player_playback_actions = ZonePlaybackActionsConverter();
			player_power = Power;
			player_repeat = Receiver.NetUsbInfo.netusb_repeat;
			player_shuffle = Receiver.NetUsbInfo.netusb_shuffle;
			player_source = Receiver.GetZoneSourceName(Input);

			player_track = ZoneTrackConverter();

			// Reported as a 0–100 percentage string, or null when the volume was missing.
			player_volume = PlayerVolumeReadConverter(Volume, MaxVolume);
		}

		/// <summary>
		/// Scales the raw volume to a truncated percentage of maxVolume. For example, value 80 with
		/// maxVolume 161 gives 8000/161 = 49.69, so "49". The -1 marker written by RefreshStatus
		/// for a missing volume yields null.
		/// </summary>
		private string PlayerVolumeReadConverter(int value, int maxVolume)
		{
			if (value != -1)
				return ((int)((100d * value) / maxVolume)).ToString();
			else
				return null;
		}

		/// <summary>
		/// Keeps only the integer part before the first comma or period: "42.7" gives 42 and "3,5"
		/// gives 3. Null, empty or unparseable text gives 0, because a failed TryParse leaves rval
		/// at 0.
		/// </summary>
		private static int ConvertVolumeStringToInteger(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				string[] t = value.Split(',', '.');

				int rval = 0;
				int.TryParse(t[0], out rval);

				return rval;
			}
			return 0;
		}


		/// <summary>
		/// The tuner shows "frequency unit", e.g. frequency "98.5" with unit "MHz" gives "98.5
		/// MHz". The tuner case returns null when either part is missing, while unknown source
		/// types return an empty string.
		/// </summary>
		private string ZoneTrackConverter()
		{
			switch (Receiver.GetSourceType(Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					return Receiver.NetUsbInfo.netusb_track;
				case YamahaMusicCastSourceType.Tuner:
					{
						string t = Receiver.TunerInfo.tuner_frequency;
						string unit = Receiver.TunerInfo.tuner_frequency_unit;
						if (t != null && unit != null)
							return string.Format("{0} {1}", t, unit);
						else
							return null;
                    }
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Builds a comma-separated list of the transport actions the UI may offer for the current
		/// input. NetUsb inputs not listed here and non-NetUsb, non-tuner sources offer none. The
		/// tuner's next/previous become frequency or DAB service steps in
		/// ZonePlaybackWriteConverter.
		/// </summary>
		private string ZonePlaybackActionsConverter()
		{
			switch (Receiver.GetSourceType(Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					switch (this.Input)
					{
						case "net_radio":
							return "stop, play";
						case "pandora":
							return "stop, pause, play, next";
						case "siriusxm":
						case "radiko":
							return "stop, play, next, previous";
						case "bluetooth":
						case "usb_dac":
						case "napster":
						case "spotify":
						case "airplay":
						case "rhapsody":
						case "server":
						case "deezer":
						case "usb":
						case "juke":
						case "qobuz":
						case "tidal":
							return "stop, pause, play, next, previous";
						default:
							return string.Empty;
					}
				case YamahaMusicCastSourceType.Tuner:
					return "next, previous";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Only NetUsb sources report a playback state; every other source reports an empty string.
		/// </summary>
		private string ZonePlaybackReadConverter()
		{
			switch (Receiver.GetSourceType(Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					return Receiver.NetUsbInfo.netusb_playback;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Radio-style NetUsb inputs get no play modes. The listed on-demand inputs get shuffle,
		/// repeat and repeat-one.
		/// </summary>
		private string ZonePlayModesConverter()
		{
			switch (Receiver.GetSourceType(Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					switch (this.Input)
					{
						case "net_radio":
						case "pandora":
						case "siriusxm":
						case "radiko":
							return string.Empty;
						case "bluetooth":
						case "usb_dac":
						case "napster":
						case "spotify":
						case "airplay":
						case "rhapsody":
						case "server":
						case "deezer":
						case "usb":
						case "juke":
						case "qobuz":
						case "tidal":
							return "shuffle,repeat,repeatone";
						default:
							return string.Empty;
					}
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Exact input names are matched first, then the hdmi, av and audio prefixes. Anything left
		/// falls back to MusicLibrary2. GetSources only calls this with a non-null id, which
		/// StartsWith needs.
		/// </summary>
		private FontSymbol GetInputIcon(string input)
		{
			switch (input)
			{
				case "v_aux":
					return FontSymbol.Audio;
				case "phono":
					return FontSymbol.Phono;
				case "tuner":
					return FontSymbol.Radio;
				case "usb_dac":
				case "usb":
					return FontSymbol.MusicStorage;
				case "bluetooth":
					return FontSymbol.Bluetooth;
				case "server":
					return FontSymbol.Nas;
				case "net_radio":
					return FontSymbol.InternetRadio;
				case "napster":
				case "rhapsody":
					return FontSymbol.MusicCloudMicrophone;
				case "pandora":
					return FontSymbol.MusicCloudPlay;
				case "siriusxm":
					return FontSymbol.MusicSubscriptions;
				case "spotify":
					return FontSymbol.MusicCloudCircle;
				case "airplay":
					return FontSymbol.AirPlayAudio;
				case "deezer":
					return FontSymbol.MusicLibrary;
				case "tidal":
					return FontSymbol.Star;
				case "qobuz":
				case "radiko":
				case "juke":
					return FontSymbol.MusicLibrary2;
				default:
					if (input.StartsWith("hdmi"))
						return FontSymbol.Audio;
					else if (input.StartsWith("av"))
						return FontSymbol.Audio;
					else if (input.StartsWith("audio"))
						return FontSymbol.MusicLibrary2;
					else
						return FontSymbol.MusicLibrary2;
			}
		}
		/// <summary>
		/// For the tuner, RDS radio text A fills the artist slot.
		/// </summary>
		private string ZoneArtistConverter()
		{
			switch (Receiver.GetSourceType(Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					return Receiver.NetUsbInfo.netusb_artist;
				case YamahaMusicCastSourceType.Tuner:
					return Receiver.TunerInfo.tuner_rds_radio_text_a;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// For the tuner, RDS radio text B fills the album slot.
		/// </summary>
		private string ZoneAlbumConverter()
		{
			switch (Receiver.GetSourceType(this.Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					return Receiver.NetUsbInfo.netusb_album;
				case YamahaMusicCastSourceType.Tuner:
					return Receiver.TunerInfo.tuner_rds_radio_text_b;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Album art is only available from NetUsb sources.
		/// </summary>
		private string ZoneAlbumArtUrlConverter()
		{
			switch (Receiver.GetSourceType(this.Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					return Receiver.NetUsbInfo.netusb_albumart_url;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Fetches the zone's status and overwrites the device properties. A missing volume or
		/// max_volume becomes -1, which PlayerVolumeReadConverter treats as unknown. Mute,
		/// distribution_enable and clear_voice are stored as lower-cased text, so a JSON true
		/// becomes "true".
		/// </summary>
		public async Task RefreshStatus(CancellationToken cancellationToken)
		{
			string zone = Receiver.GetZoneParameterName(ZoneID);

			JObject response = JObject.Parse(await Receiver.SendGet("/YamahaExtendedControl/v1/" + zone + "/getStatus", true, cancellationToken));

			Power = (string)response["power"];
			Volume = (int?)response["volume"] ?? -1;
			Mute = response["mute"]?.ToString().ToLower();
			MaxVolume = (int?)response["max_volume"] ?? -1;
			Input = (string)response["input"];
			DistributionEnable = response["distribution_enable"]?.ToString().ToLower();
			DisableFlags = (string)response["disable_flags"];
			JToken actual_volume = response["actual_volume"];
			// actual_volume is an object; only its "value" member is kept.
			if (actual_volume != null)
				VolumeDecibel = (double)actual_volume["value"];

			JToken tone_control = response["tone_control"];
			if (tone_control != null)
			{
				// Halving the raw integer keeps half-steps, e.g. -3 becomes -1.5.
				Bass = (int)tone_control["bass"] / 2D;
				Treble = (int)tone_control["treble"] / 2D;
			}

			// Sound program, clear voice, link and surround settings are read only for the Main
			// zone; other zones keep whatever these properties already held.
			if (ZoneID == "Main")
			{
				SoundProgram = (string)response["sound_program"];
				ClearVoice = response["clear_voice"]?.ToString().ToLower();
				LinkControl = (string)response["link_control"];
				LinkAudioDelay = (string)response["link_audio_delay"];
				PureDirect = (bool?)response["pure_direct"];
				SurroundDecoderType = (string)response["surr_decoder_type"];
			}
		}

		/// <summary>
		/// containerId has the form "source.layer[.index]". Going back is allowed only for a NetUsb
		/// source whose current menu layer is below the top (layer &gt; 0).
		/// </summary>
		public bool CanGoBack(string containerId)
		{
			string sourceId = containerId.Split('.')[0];
			if (Receiver.GetSourceType(sourceId) == YamahaMusicCastSourceType.NetUsb)
			{
				if (Receiver.PlayerMenuLayer > 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool CanReuseMediaItems()
		{
			return false;
		}

		public bool KeepSelection()
		{
			return false;
		}

		public string BaseUrl { get { return null; } }


		public event EventHandler Connected;
		public event EventHandler SelectionReset;
		/// <summary>
		/// Used as the Server value on items built in GetSources, pairing the receiver name with
		/// this zone.
		/// </summary>
		public string Name { get { return Receiver.Name + "." + ZoneID; } }
		public YamahaMusicCast Receiver { get; private set; }

		public string ZoneID { get; }

		public string ZoneTitle { get; set; }

		/// <summary>
		/// A zone counts as enabled only once it has a non-empty title.
		/// </summary>
		public bool IsEnabled { get { return !string.IsNullOrEmpty(ZoneTitle); } }


		public event EventHandler<ServerChangedEventArgs> ServerChanged;

		public bool IsConnected { get { return this.Receiver.IsConnected; } }

		/// <summary>
		/// Copies the delegate into a local before the null check, so an unsubscription between the
		/// check and the call cannot cause a null invocation.
		/// </summary>
		public virtual void OnConnected(EventArgs e)
		{
			EventHandler handler = Connected;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Asks listeners to reopen containerId. The scroll updaters call this when the device's
		/// list length no longer matches the local list.
		/// </summary>
		public virtual void OnUpdated(string containerId)
		{
			EventHandler<ServerChangedEventArgs> handler = ServerChanged;
			if (handler != null)
				handler(this, new ServerChangedEventArgs(ServerAction.OpenContainer, containerId));
		}

		public YamahaMusicCastPlayer(YamahaMusicCast receiver, string zoneId)
		{
			Receiver = receiver;
			ZoneID = zoneId;
		}

		/// <summary>
		/// attribute is a bit mask read through BitArray. Bit 1 (value 2) marks a container and bit
		/// 2 (value 4) marks a playable item; the container check wins. For example, 6 gives
		/// Container, 4 gives AudioTrack, and 0 gives Unknown with a ThumbsUp icon.
		/// </summary>
		private void UpdateMediaObject(IMediaObject mediaObject, JObject item)
		{
			mediaObject.Title = (string)item["text"];
			mediaObject.IconUri = (string)item["thumbnail"];

			BitArray attrib = new BitArray(new int[] { (int)item["attribute"] });
			bool items = attrib[1];
			bool playable = attrib[2];
			if (items)
			{
				mediaObject.MediaType = MediaType.Container;
				mediaObject.FontIcon = FontSymbol.Folder;
			}
			else if (playable)
			{
				mediaObject.MediaType = MediaType.AudioTrack;
				mediaObject.FontIcon = FontSymbol.MusicLibrary2;
			}
			else
			{
				mediaObject.MediaType = MediaType.Unknown;
				mediaObject.FontIcon = FontSymbol.ThumbsUp;
			}
		}

		/// <summary>
		/// Does nothing; items are loaded by CreateMediaItems and filled by
		/// UpdateMediaItemsOnScroll instead.
		/// </summary>
		public void UpdateMediaItems(MediaBrowserItemCollection items)
		{
			return;
		}

		/// <summary>
		/// Aligns the requested range to the device's 8-item pages without losing its end. For
		/// example, start 13 and count 10 gives adjust 5, so start 8 and count 15, still ending at
		/// 22. Containers other than the queue and NetUsb lists are not updated.
		/// </summary>
		public async Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
		{
			int adjust = startIndex % 8;
			startIndex -= adjust;
			itemCount += adjust;

			string sourceId = lite.ContainerID.Split('.')[0];
			if (sourceId == "Q:0")
				await UpdateQueueItemsOnScrollChange(lite, startIndex, itemCount, cancellationToken);
			else if (Receiver.GetSourceType(sourceId) == YamahaMusicCastSourceType.NetUsb)
				await UpdateListItemsOnScrollChange(lite, startIndex, itemCount, sourceId, cancellationToken);
		}

		/// <summary>
		/// "*" stands for the current Input. For a NetUsb source, "server.3" maps to id "server.3"
		/// with parent "server.2". With no layer segment, Receiver.PlayerMenuLayer is used.
		/// int.Parse throws if the second segment is not numeric.
		/// </summary>
		public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
		{
			if (objectId == "*")
				objectId = Input;

			string nowPlaying;
			string parentId;
			string[] p = objectId.Split('.');
			string sourceId = p[0];
			if (sourceId == "playlist")
			{
				nowPlaying = objectId;
				parentId = "playlists";
			}
			else if (Receiver.GetSourceType(sourceId) == YamahaMusicCastSourceType.NetUsb)
			{
				if (p.Length >= 2)
				{
					int playerMenu = int.Parse(p[1]);
					nowPlaying = string.Format("{0}.{1}", sourceId, playerMenu);
					parentId = string.Format("{0}.{1}", sourceId, playerMenu - 1);
				}
				else
				{
					nowPlaying = string.Format("{0}.{1}", sourceId, Receiver.PlayerMenuLayer);
					parentId = string.Format("{0}.{1}", sourceId, Receiver.PlayerMenuLayer - 1);
				}
			}
            else
			{
				// For any other source, the id is its own parent.
				nowPlaying = objectId;
				parentId = objectId;
			}
			return Task.FromResult<IMediaObject>(new MediaObject { Id = nowPlaying, ParentId = parentId });
		}

		/// <summary>
		/// Walks the range one 8-item page at a time and fetches only pages whose first item still
		/// has the placeholder title set in CreateMediaItems. If both texts are not kept equal,
		/// pages are never refilled.
		/// </summary>
		private async Task UpdateQueueItemsOnScrollChange(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
		{
			for (int i = startIndex; i < startIndex + itemCount && i < lite.Items.Count; i += 8)
			{
				if (lite.Items[i].Title != "Loading...")
					continue;

				JObject items = JObject.Parse(await Receiver.SendHttpGetRequestFromPlayer(this, string.Format("/YamahaExtendedControl/v1/netusb/getPlayQueue?index={0}", i), cancellationToken));
				JArray ja = (JArray)items["track_info"];
				int max_line = (int)items["max_line"];
				int index = (int)items["index"];

				// A different max_line means the queue changed on the device. UpdatePending makes
				// sure only one reopen of "Q:0" is requested, and the stale list is left
				// untouched.
				if (lite.Items.Count != max_line)
				{
					if (!lite.UpdatePending)
					{
						lite.UpdatePending = true;
						OnUpdated("Q:0");
					}
					return;
				}

				// Checked after the request returns, so a cancelled scroll does not write into the
				// list.
				if (cancellationToken.IsCancellationRequested)
					return;

				for (int j = 0; j < ja.Count; j++)
				{
					JToken item = ja[j];
					int idx = index + j;
					// The device's index plus the offset can exceed the local list, so
					// out-of-range entries are dropped.
					if (idx < lite.Items.Count)
					{
						lite.Items[idx].Title = (string)item["text"];
						lite.Items[idx].IconUri = (string)item["thumbnail"];
					}
				}
			}
		}

		/// <summary>
		/// Same paging scheme as the queue updater, but for a NetUsb list. The requested size=8
		/// matches the loop step, and a length change asks to reopen "*", which GetMediaObject
		/// resolves to the current Input.
		/// </summary>
		private async Task UpdateListItemsOnScrollChange(MediaBrowserItemCollection lite, int startIndex, int itemCount, string source, CancellationToken cancellationToken)
		{
			for (int i = startIndex; i < startIndex + itemCount && i < lite.Items.Count; i += 8)
			{
				if (lite.Items[i].Title != "Loading...")
					continue;

				JObject items = JObject.Parse(await Receiver.SendHttpGetRequestFromPlayer(this, string.Format("/YamahaExtendedControl/v1/netusb/getListInfo?list_id=main&input={0}&size=8&index={1}&lang=", source, i), cancellationToken));
				JArray ja = (JArray)items["list_info"];
				int max_line = (int)items["max_line"];
				int index = (int)items["index"];

				if (lite.Items.Count != max_line)
				{
					if (!lite.UpdatePending)
					{
						lite.UpdatePending = true;
						OnUpdated("*");
					}
					return;
				}

				if (cancellationToken.IsCancellationRequested)
					return;

				for (int j = 0; j < ja.Count; j++)
				{
					JToken item = ja[j];
					int idx = index + j;
					if (idx < lite.Items.Count)
					{
						// Unlike queue entries, list entries also get their media type and icon
						// from the attribute bits.
						UpdateMediaObject(lite.Items[idx], (JObject)item);
					}
				}
			}
		}

		/// <summary>
		/// Entries with no band, band "unknown" or number ≤ 0 are skipped. AM numbers are shown as
		/// kHz. FM numbers are divided by 1000 and rounded to one decimal, e.g. 87500 gives "87.5
		/// MHz". The preset number is the array position plus one, and the requested band (e.g.
		/// "common"), not the entry's own band, goes into the id.
		/// </summary>
		private async Task<IEnumerable<IMediaObject>> GetTunerPresetsForBand(string band, CancellationToken cancellationToken)
		{
			List<IMediaObject> mediaItems = new List<IMediaObject>();
			JObject presets = JObject.Parse(await Receiver.SendHttpGetRequestFromPlayer(this, "/YamahaExtendedControl/v1/tuner/getPresetInfo?band=" + band, cancellationToken));
			JArray ja = (JArray)presets["preset_info"];
			for (int i = 0; i < ja.Count; i++)
			{
				string presetBand = (string)ja[i]["band"];
				int number = (int)ja[i]["number"];
				if (presetBand != null && presetBand != "unknown" && number > 0)
				{
					string title;
					switch (presetBand)
					{
						case "am":
							title = String.Format("{0} kHz", number);
							break;
						case "fm":
							title = String.Format("{0:F1} MHz", Math.Round((decimal)number / 1000, 1));
							break;
						default:
							title = number.ToString();
							break;
					}

					mediaItems.Add(CreateTunerPresetMediaItem(band, i + 1, title));
				}
			}
			return mediaItems;
		}

		/// <summary>
		/// Chooses the content by the first dot-separated segment of containerId: queue, favorites,
		/// tuner presets, playlist list, a single playlist or a NetUsb list. Any other root returns
		/// an empty collection.
		/// </summary>
		public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
		{
			MediaBrowserItemCollection lite = MediaBrowserItemCollection.Create();
			string[] p = containerId.Split('.');
			string rootId = p[0];

			if (rootId == "Q:0")
			{
				JObject items = JObject.Parse(await Receiver.SendHttpGetRequestFromPlayer(this, "/YamahaExtendedControl/v1/netusb/getPlayQueue?index=0", cancellationToken));
				// A non-zero response_code yields an empty collection instead of throwing.
				if ((string)items["response_code"] != "0")
					return lite;
				int max_line = (int)items["max_line"];
				int index = (int)items["index"];
				JArray ja = (JArray)items["track_info"];

				// InitialPosition lets the view scroll to the track that is playing. The count and
				// first title are also stored on the receiver.
				lite.InitialPosition = (int)items["playing_index"];
				lite.CustomTitle = $"Queue({max_line})";
				Receiver.QueueTrackCount = max_line;
				Receiver.QueueTopTrack = ja.Count > 0 ? (string)ja[0]["text"] : string.Empty;
				// One placeholder per queue entry, so the list has its full length at once.
				// UpdateQueueItemsOnScrollChange later fills these, recognised by the "Loading..."
				// title and parsing "queue:i" in InvokeMediaBrowserCommand.
				for (int i = 0; i < max_line; i++)
				{
					lite.Items.Add(new MediaObject
					{
						Title = "Loading...",
						Id = string.Format("queue.{0}", i),
						ParentId = "queue",
						MediaType = MediaType.AudioTrack,
						FontIcon = FontSymbol.MusicLibrary2,
						ResourceUri = "queue:" + i
					});
				}
				for (int j = 0; j < ja.Count; j++)
				{
					int idx = index + j;
					if (idx < lite.Items.Count)
					{
						lite.Items[idx].Title = (string)ja[j]["text"];
						lite.Items[idx].IconUri = (string)ja[j]["thumbnail"];
					}

				}
			}
			else if (rootId == "favorites")
			{
				JObject presets = JObject.Parse(await Receiver.SendHttpGetRequestFromPlayer(this, "/YamahaExtendedControl/v1/netusb/getPresetInfo", cancellationToken));
				JArray ja = (JArray)presets["preset_info"];
				// Empty slots are skipped, but numbering follows the array position, so recalled
				// presets keep their device numbers.
				for (int i = 0; i < ja.Count; i++)
				{
					string title = (string)ja[i]["text"];
					string input = (string)ja[i]["input"];
					if (!string.IsNullOrEmpty(title))
						lite.Items.Add(CreateNetworkPresetMediaItem(input, i + 1, title));
				}
			}
			else if (rootId == "tunerPresets")
			{
				// "common" means one shared preset list and "separate" means one list per band.
				// Any other type, or none, leaves the collection empty.
				string tunerPresetType = await Receiver.GetTunerPresetType(cancellationToken);
				if (!string.IsNullOrEmpty(tunerPresetType))
				{
					if (tunerPresetType == "common")
					{
						lite.Items.AddRange(await GetTunerPresetsForBand("common", cancellationToken));
					}
					else if (tunerPresetType == "separate")
					{
						string[] bands = new string[] { "am", "fm", "dab" };
						foreach(string band in bands)
						{
							// Any exception for one band, including cancellation, is swallowed and
							// the next band is tried.
							try
							{
								lite.Items.AddRange(await GetTunerPresetsForBand(band, cancellationToken));
							}
							catch
							{
								//do nothing if not supported
							}
						}
					}
				}
			}
			else if (rootId == "playlists")
			{
				JObject playlists = JObject.Parse(await Receiver.SendHttpGetRequestFromPlayer(this, "/YamahaExtendedControl/v1/netusb/getMcPlaylistName", cancellationToken));
				JArray ja = (JArray)playlists["name_list"];
				// Playlists are numbered by position from 1, giving ids like "playlist.3" that the
				// branch below parses.
				for (int i = 0; i < ja.Count; i++)
				{
					string title = (string)ja[i];
					int number = i + 1;
					if (!string.IsNullOrEmpty(title))
						lite.Items.Add(new MediaObject { Title = title, ParentId = "playlists", Id = string.Format("playlist.{0}", number), MediaType = MediaType.Container, FontIcon = FontSymbol.DisplayMirroring });
				}
			}
			else if (rootId == "playlist")
			{
				// Only the tracks in the single response for index 0 are listed. Each gets a
				// "playlist:bank.i" resource for manageMcPlaylist.
				string playlistNumber = containerId.Split('.')[1];

				JObject playlist = JObject.Parse(await Receiver.SendHttpGetRequestFromPlayer(this, $"/YamahaExtendedControl/v1/netusb/getMcPlaylist?bank={playlistNumber}&index=0", cancellationToken));
				JArray ja = (JArray)playlist["track_info"];
				for (int i = 0; i < ja.Count; i++)
				{
					JToken item = ja[i];
					lite.Items.Add(new MediaObject
					{
						Title = (string)item["text"],
						IconUri = (string)item["thumbnail"],
						Id = string.Format("{0}.{1}", containerId, i),
						ResourceUri = $"playlist:{playlistNumber}.{i}",
						MediaType = MediaType.AudioTrack,
						FontIcon = FontSymbol.MusicLibrary2
					});
				}
			}
			else if (Receiver.GetSourceType(rootId) == YamahaMusicCastSourceType.NetUsb)
			{
				// Navigation steps through the device's list state. Opening "root.(layer+1).i"
				// selects entry i one level down, and opening any layer below the current one
				// sends a single return. For example, at layer 1, "server.2.4" selects entry 4 and
				// "server.0" goes back to layer 0. The list is then re-read from wherever the
				// device now is.
				if (p.Length >= 2)
				{
					int id = int.Parse(p[1]);
					if (p.Length == 3 && id == Receiver.PlayerMenuLayer + 1)
					{
						await Receiver.SendHttpRequestFromZone(this, string.Format("/YamahaExtendedControl/v1/netusb/setListControl?list_id=main&type=select&index={0}&zone={1}", p[2], Receiver.GetZoneParameterName(ZoneID)), cancellationToken);
					}
					else if (id < Receiver.PlayerMenuLayer)
					{
						await Receiver.SendHttpRequestFromZone(this, string.Format("/YamahaExtendedControl/v1/netusb/setListControl?list_id=main&type=return&zone={0}", Receiver.GetZoneParameterName(ZoneID)), cancellationToken);
					}
				}

				string json = await Receiver.SendHttpGetRequestFromPlayer(this, string.Format("/YamahaExtendedControl/v1/netusb/getListInfo?list_id=main&input={0}&size=8&lang=", rootId), cancellationToken);
				try
				{
					JObject items = JObject.Parse(json);
					JArray ja = (JArray)items["list_info"];
					int maxline = (int)items["max_line"];
					int index = (int)items["index"];
					string menuName = (string)items["menu_name"];
					// This updates the shared depth that CanGoBack, GetMediaObject and the next
					// navigation step compare against.
					Receiver.PlayerMenuLayer = (int)items["menu_layer"];
					// Child ids carry the next layer and their own index, so opening one feeds
					// straight back into the select branch above.
					for (int i = 0; i < maxline; i++)
					{
						lite.Items.Add(new MediaObject
						{
							Title = "Loading...",
							Id = string.Format("{0}.{1}.{2}", rootId, Receiver.PlayerMenuLayer + 1, i),
							ParentId = string.Format("{0}.{1}", rootId, Receiver.PlayerMenuLayer),
							MediaType = MediaType.Unknown,
							ResourceUri = "netusbList:" + i
						});
					}
					for (int j = 0; j < ja.Count; j++)
					{
						JToken item = ja[j];
						int idx = index + j;
						if (idx < lite.Items.Count)
						{
							UpdateMediaObject(lite.Items[idx], (JObject)item);
						}
					}
					lite.InitialPosition = index;
					lite.CustomTitle = menuName;
				}
				catch
				{
					throw new Exception(json);
				}
			}
			return lite;
		}

		/// <summary>
		/// The preset number is written into ResourceUri as "netusbPreset:N", which
		/// InvokeMediaBrowserCommand strips to recall preset N.
		/// </summary>
		private IMediaObject CreateNetworkPresetMediaItem(string source, int presetNumber, string title)
		{
			return new MediaObject
			{
				Title = title,
				Id = string.Format("netusbPreset.{0}", presetNumber),
				ResourceUri = $"netusbPreset:{presetNumber}",
				MediaType = MediaType.AudioTrack,
				FontIcon = FontSymbol.MusicLibrary2
			};
		}

		/// <summary>
		/// The resource "tunerPreset:band:N" is split on ':' by InvokeMediaBrowserCommand, so band
		/// must not contain a colon.
		/// </summary>
		private IMediaObject CreateTunerPresetMediaItem(string band, int presetNumber, string title)
		{
			return new MediaObject
			{
				Title = title,
				Id = string.Format("tunerPreset.{0}.{1}", band, presetNumber),
				ResourceUri = $"tunerPreset:{band}:{presetNumber}",
				MediaType = MediaType.AudioTrack,
				FontIcon = FontSymbol.RadioTower
			};
		}

		/// <summary>
		/// Acts on item.ResourceUri by its prefix and uses the receiver's current cancellation
		/// token. Anything without a known prefix is taken as an input name and sent to setInput,
		/// which covers the plain source items from GetSources. The zone request timestamp is reset
		/// after every command.
		/// </summary>
		public async Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
		{
			CancellationToken token = Receiver.CurrentCancellationToken;
			string resource = item.ResourceUri;
			if (resource.StartsWith("netusbPreset:"))
			{
				await Receiver.SendHttpRequestFromZone(this, $"/YamahaExtendedControl/v1/netusb/recallPreset?zone={Receiver.GetZoneParameterName(ZoneID)}&num={resource.Replace("netusbPreset:", "")}", token);
			}
			else if (resource.StartsWith("tunerPreset:"))
			{
				string[] p = resource.Split(':');
				await Receiver.SendHttpRequestFromZone(this, $"/YamahaExtendedControl/v1/tuner/recallPreset?zone={Receiver.GetZoneParameterName(ZoneID)}&band={p[1]}&num={p[2]}", token);
			}
			else if (resource.StartsWith("playlist:"))
			{
				// For example, "playlist:3.7" plays index 7 of bank 3.
				string[] p = resource.Replace("playlist:", "").Split('.');
				string bank = p[0];
				string index = p[1];
				await Receiver.SendHttpRequestFromZone(this, $"/YamahaExtendedControl/v1/netusb/manageMcPlaylist?bank={bank}&type=play&index={index}&zone={Receiver.GetZoneParameterName(ZoneID)}", token);
			}
			else if (resource.StartsWith("netusbList:"))
			{
				string index = resource.Replace("netusbList:", "");
				await Receiver.SendHttpRequestFromZone(this, $"/YamahaExtendedControl/v1/netusb/setListControl?type=play&index={index}&zone={Receiver.GetZoneParameterName(ZoneID)}", token);
			}
			else if (resource.StartsWith("queue:"))
			{
				string index = resource.Replace("queue:", "");
				await Receiver.SendHttpRequestFromZone(this, $"/YamahaExtendedControl/v1/netusb/managePlayQueue?type=play&index={index}&zone={Receiver.GetZoneParameterName(ZoneID)}", token);
			}
			else
			{
				await Receiver.SendHttpRequestFromZone(this, $"/YamahaExtendedControl/v1/{Receiver.GetZoneParameterName(ZoneID)}/setInput?input=" + resource, token);
			}
			Receiver.ResetZoneRequestTimestamp();
		}

		/// <summary>
		/// Lists the three fixed roots first, then the zone's inputs in the order the receiver
		/// returns them. mc_link and main_sync are left out. AirPlay, Bluetooth and Spotify become
		/// plain selectable items rather than browsable containers.
		/// </summary>
		public async Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
		{
			Dictionary<string, string> sourceNames = await Receiver.GetInputList(ZoneID, cancellationToken);
			MediaBrowserItemCollection lite = MediaBrowserItemCollection.Create();

			lite.Items.Add(new MediaObject { Title ="Favorites", MediaType = MediaType.Container, FontIcon = FontSymbol.List, Server = this.Name, Id="favorites" });
			lite.Items.Add(new MediaObject { Title = "Playlists", MediaType = MediaType.Container, FontIcon = FontSymbol.DisplayMirroring, Server = this.Name, Id = "playlists" });
			lite.Items.Add(new MediaObject { Title = "Queue", MediaType = MediaType.Container, FontIcon = FontSymbol.MusicQueue, Server = this.Name, Id = "Q:0" });

			foreach (var source in sourceNames)
			{
				var hidden = false;
				var sourceId = source.Key;
				var title = source.Value;
				switch (source.Key)
				{
					case "mc_link":
					case "main_sync":
						sourceId = null;
						title = null;
						break;
					case "airplay":
					case "bluetooth":
					case "spotify":
						hidden = true;
						break;
				}
				if (sourceId != null)
				{
					var item = new MediaObject();
					item.Title = title;
					item.ResourceUri = sourceId;
					
					// Every tuner-type input maps to the single "tunerPresets" container.
					// Browsable NetUsb inputs use their input name as container id, which
					// CreateMediaItems then treats as a NetUsb root.
					if (Receiver.GetSourceType(sourceId) == YamahaMusicCastSourceType.Tuner)
					{
						item.MediaType = MediaType.Container;
						item.Server = this.Name;
						item.Id = "tunerPresets";
					}
					else if (Receiver.GetSourceType(sourceId) == YamahaMusicCastSourceType.NetUsb && !hidden)
					{
						item.MediaType = MediaType.Container;
						item.Server = this.Name;
						item.Id = sourceId;
					}
					else
					{
						// Items with no Id or Server are not browsed. Their ResourceUri is the
						// bare input name and reaches the setInput fallback.
						item.MediaType = MediaType.AudioTrack;
					}
					item.FontIcon = GetInputIcon(sourceId);
					lite.Items.Add(item); 
				}
			}

			return lite;
		}

		public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
		{
			return "PlayNow";
		}

		/// <summary>
		/// Points the now-playing view at the browsable container for NetUsb and tuner sources. For
		/// other sources it returns the given info unchanged.
		/// </summary>
		public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
		{
			switch (Receiver.GetSourceType(Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					return new NowPlayingInfo(Name, Input);
				case YamahaMusicCastSourceType.Tuner:
					return new NowPlayingInfo(Name, "tunerPresets");
			}
			return info;
		}

		/// <summary>
		/// Turns a UI command name into a relative request path. Power commands use the lower-cased
		/// ZoneID, e.g. "main/setPower?power=on". Transport commands depend on the source, and
		/// anything else is sent as an IR code. Commands with no IR code throw
		/// NotImplementedException.
		/// </summary>
		public string ZoneMediaCommandWriteConverter(string value)
		{
			switch (value)
			{
				case "PowerOn":
					return ZoneID.ToLower() + "/setPower?power=on";
				case "PowerOff":
					return ZoneID.ToLower() + "/setPower?power=standby";
				case "PowerToggle":
					return ZoneID.ToLower() + "/setPower?power=toggle";
				case "Stop":
					return ZonePlaybackWriteConverter("stop");
				case "Pause":
					return ZonePlaybackWriteConverter("pause");
				case "Play":
					return ZonePlaybackWriteConverter("play");
				case "SkipForward":
					return ZonePlaybackWriteConverter("next");
				case "SkipBackward":
					return ZonePlaybackWriteConverter("previous");
				default:
					{
						string code = YamahaMediaCommandConverter.ConvertToIrCode(value, ZoneID);
						if (code != null)
							return "system/sendIrCode?code=" + code;
						else
							throw new NotImplementedException();
					}
			}
		}

		/// <summary>
		/// NetUsb passes the action straight through. The tuner maps next/previous to auto-tuning
		/// up or down on AM/FM, or to a service step on DAB. Any other action, band or source type
		/// throws NotImplementedException, matching the tuner's "next, previous" action list.
		/// </summary>
		public string ZonePlaybackWriteConverter(string value)
		{
			switch (Receiver.GetSourceType(Input))
			{
				case YamahaMusicCastSourceType.NetUsb:
					return string.Format("netusb/setPlayback?playback={0}", value);
				case YamahaMusicCastSourceType.Tuner:
					switch (Receiver.TunerInfo.tuner_band)
					{
						case "am":
							switch (value)
							{
								case "next":
									return "tuner/setFreq?band=am&tuning=auto_up";
								case "previous":
									return "tuner/setFreq?band=am&tuning=auto_down";
								default:
									throw new NotImplementedException();
							}
						case "fm":
							switch (value)
							{
								case "next":
									return "tuner/setFreq?band=fm&tuning=auto_up";
								case "previous":
									return "tuner/setFreq?band=fm&tuning=auto_down";
								default:
									throw new NotImplementedException();
							}
						case "dab":
							switch (value)
							{
								case "next":
									return "tuner/setDabService?dir=next";
								case "previous":
									return "tuner/setDabService?dir=previous";
								default:
									throw new NotImplementedException();
							}
						default:
							throw new NotImplementedException();
					}
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// The inverse of PlayerVolumeReadConverter: "50" with MaxVolume 161 gives 80.5, truncated
		/// to "80". Both directions truncate, so a raw 80 read as 49% writes back as 78.
		/// </summary>
		internal string PlayerVolumeWriteConverter(string value)
		{
			int intValue = ConvertVolumeStringToInteger(value);
			return ((int)((MaxVolume * (double)intValue) / 100)).ToString();
		}
	}
}
