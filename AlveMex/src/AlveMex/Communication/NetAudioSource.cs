/*
 * Presents one receiver zone, identified by its source name, through the media server and renderer
 * interfaces, with all state read from and commands sent to the shared DMReceiver. GetSources
 * lists the zone's inputs, and CreateMediaItems opens one of them: tuner and HD radio keys give
 * preset items, while network keys give one "Loading..." placeholder per entry of the receiver's
 * current list. UpdateMediaItemsOnScroll then moves the receiver's cursor page by page, seven
 * lines at a time, and copies each line's text and type into those placeholders. Item ids take the
 * form "SOURCE.layer.line", and CreateMediaItems and GetMediaObject parse that form to navigate
 * the receiver's layers. RefreshState turns the device's latest data and this zone's fields into
 * display strings that stay unchanged until it runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Upnp;

namespace AlveMex.Communication;

/// <summary>
/// One zone ("1" to "3") of a Denon or Marantz receiver as media server and renderer: its inputs, and the
/// receiver's network sources and tuner presets browsed on the receiver's own list.
/// </summary>
internal sealed class NetAudioSource : IMediaServer, IMediaRenderer
{
	private DMReceiver device;

	private string sourceName;

	private string secondaryName;

	private string powerStatus;

	/// <summary>
	/// Starts at the bottom of the range ComputeVolumePercent maps, so an unreported level reads as
	/// 0 percent.
	/// </summary>
	private double volumeLevel = -80.0;

	/// <summary>
	/// Set by SetSourceKey. The default value lies far in the past, so CreateMediaItems' 25-second
	/// check passes until a real change is recorded.
	/// </summary>
	private DateTime sourceChangedAt = default(DateTime);

	private string sourceKey = "NET";

	private string standbyState;

	private string secondaryTitle;

	private string primaryLine;

	private string resumeText;

	private string trackSubtitle;

	private string logoUrl;

	private string powerFlag;

	private string shuffleOptions;

	private string playMode;

	private string transportControls;

	private string powerMode;

	private string mediaType;

	private string shuffleMode;

	private string sourceIcon;

	private string detailLine;

	private string volumePercent;

	/// <summary>
	/// AddSourceItem makes these keys containers with an Id and Server so they can be opened. Every
	/// other input becomes a plain item that InvokeMediaBrowserCommand selects as the zone input.
	/// </summary>
	private static readonly string[] BrowsableSources = new string[15]
	{
		"SIRIUS",
		"SIRIUSXM",
		"RHAPSODY",
		"PANDORA",
		"NAPSTER",
		"LASTFM",
		"IRADIO",
		"SERVER",
		"FAVORITES",
		"USB/IPOD",
		"USB",
		"USB2",
		"IPD",
		"TUNER",
		"HDRADIO"
	};

	/// <summary>
	/// Raised by RaiseSourceChanged.
	/// </summary>
	public event EventHandler Connected;

	public event EventHandler SelectionReset;

	/// <summary>
	/// Raised by RaiseNameChanged, with the OpenContainer action.
	/// </summary>
	public event EventHandler<ServerChangedEventArgs> ServerChanged;

	public bool IsEventBrowser
	{
		get
		{
			return false;
		}
	}

	public bool ResetContainerOnConnected
	{
		get
		{
			return true;
		}
	}

	public NetAudioSource(DMReceiver device, string name)
	{
		SetDevice(device);
		SetSourceName(name);
	}

	/// <summary>
	/// containerId is ignored. The answer depends only on whether the current source is a network
	/// source whose browser layer is deeper than 1.
	/// </summary>
	public bool CanGoBack(string containerId)
	{
		if (GetDevice().IsNetSource(GetSourceKey()) && GetCurrentIndex() > 1)
		{
			return true;
		}
		return false;
	}

	public bool CanReuseMediaItems()
	{
		return false;
	}

	public bool IsStreaming()
	{
		return false;
	}

	public string GetFallbackName()
	{
		return null;
	}

	/// <summary>
	/// "device.zone", for example "Living.2". AddSourceItem also stamps it as Server on browsable
	/// items.
	/// </summary>
	public string Name
	{
		get
		{
			return GetDevice().Name + "." + GetSourceName();
		}
	}

	public bool IsConnected
	{
		get
		{
			return GetDevice().IsConnected;
		}
	}

	public int GetLastPageIndex()
	{
		// The top line's index: the cursor's list position less its line on the page. Clamped so an
		// empty or unreported list gives 0, not -1.
		return Math.Max(GetDevice().NetAudio.network_browser_listposition - GetDevice().NetAudio.network_browser_cursor - 1, 0);
	}

	public int GetItemCount()
	{
		return GetDevice().NetAudio.network_browser_listmax;
	}

	public int GetCurrentIndex()
	{
		return GetDevice().NetAudio.network_browser_layer;
	}

	public DMReceiver GetDevice()
	{
		return device;
	}

	private void SetDevice(DMReceiver value)
	{
		device = value;
	}

	public string GetSourceName()
	{
		return sourceName;
	}

	private void SetSourceName(string value)
	{
		sourceName = value;
	}

	public string GetSecondaryName()
	{
		return secondaryName;
	}

	public void SetSecondaryName(string value)
	{
		secondaryName = value;
	}

	public bool HasSecondaryName()
	{
		return !string.IsNullOrEmpty(GetSecondaryName());
	}

	public string GetPowerStatus()
	{
		return powerStatus;
	}

	public void SetPowerStatus(string value)
	{
		powerStatus = value;
	}

	public double GetVolumeLevel()
	{
		return volumeLevel;
	}

	public void SetVolumeLevel(double value)
	{
		volumeLevel = value;
	}

	public string GetSourceKey()
	{
		return sourceKey;
	}

	/// <summary>
	/// The time is stamped only on a real change, so repeated reports of the same key don't restart
	/// CreateMediaItems' 25-second window.
	/// </summary>
	public void SetSourceKey(string value)
	{
		if (sourceKey != value)
		{
			sourceChangedAt = DateTime.Now;
		}
		sourceKey = value;
	}

	public string GetStandbyState()
	{
		return standbyState;
	}

	public void SetStandbyState(string value)
	{
		standbyState = value;
	}

	public string GetSecondaryTitle()
	{
		return secondaryTitle;
	}

	public void SetSecondaryTitle(string value)
	{
		secondaryTitle = value;
	}

	public string GetPrimaryLine()
	{
		return primaryLine;
	}

	public void SetPrimaryLine(string value)
	{
		primaryLine = value;
	}

	public string GetResumeText()
	{
		return resumeText;
	}

	public void SetResumeText(string value)
	{
		resumeText = value;
	}

	public string GetTrackSubtitle()
	{
		return trackSubtitle;
	}

	public void SetTrackSubtitle(string value)
	{
		trackSubtitle = value;
	}

	public string GetLogoUrl()
	{
		return logoUrl;
	}

	public void SetLogoUrl(string value)
	{
		logoUrl = value;
	}

	public string GetPowerFlag()
	{
		return powerFlag;
	}

	public void SetPowerFlag(string value)
	{
		powerFlag = value;
	}

	public string GetShuffleOptions()
	{
		return shuffleOptions;
	}

	public void SetShuffleOptions(string value)
	{
		shuffleOptions = value;
	}

	public string GetPlayMode()
	{
		return playMode;
	}

	public void SetPlayMode(string value)
	{
		playMode = value;
	}

	public string GetTransportControls()
	{
		return transportControls;
	}

	public void SetTransportControls(string value)
	{
		transportControls = value;
	}

	public string GetPowerMode()
	{
		return powerMode;
	}

	public void SetPowerMode(string value)
	{
		powerMode = value;
	}

	public string GetMediaType()
	{
		return mediaType;
	}

	public void SetMediaType(string value)
	{
		mediaType = value;
	}

	public string GetShuffleMode()
	{
		return shuffleMode;
	}

	public void SetShuffleMode(string value)
	{
		shuffleMode = value;
	}

	public string GetSourceIcon()
	{
		return sourceIcon;
	}

	public void SetSourceIcon(string value)
	{
		sourceIcon = value;
	}

	public string GetDetailLine()
	{
		return detailLine;
	}

	public void SetDetailLine(string value)
	{
		detailLine = value;
	}

	public string GetVolumePercent()
	{
		return volumePercent;
	}

	public void SetVolumePercent(string value)
	{
		volumePercent = value;
	}

	/// <summary>
	/// Each value is a snapshot derived from the current source key and the device's data objects
	/// as they stand now.
	/// </summary>
	public void RefreshState()
	{
		SetPrimaryLine(ComputePrimaryLine());
		SetResumeText(ComputeResumeText());
		SetTrackSubtitle(ComputeTrackSubtitle());
		SetLogoUrl(GetDevice().Data.Logo);
		SetPowerFlag(ComputePowerFlag());
		SetShuffleOptions(ComputeShuffleOptions());
		SetPlayMode(ComputePlayMode());
		SetTransportControls(ComputeTransportControls());
		SetPowerMode(ComputePowerMode());
		SetMediaType(ComputeMediaType());
		SetShuffleMode(ComputeShuffleMode());
		SetSourceIcon(GetSourceIconSymbol(GetSourceKey()).ToString());
		SetDetailLine(ComputeDetailLine());
		SetVolumePercent(ComputeVolumePercent());
	}

	/// <summary>
	/// Maps -80 to 0 and +18 to 100, truncating toward zero. For example, -31 gives 100*49/98 = 50.
	/// Levels outside that range give values below 0 or above 100, because nothing clamps them.
	/// </summary>
	private string ComputeVolumePercent()
	{
		double level = GetVolumeLevel();
		return ((int)(100.0 * (level + 80.0) / 98.0)).ToString();
	}

	/// <summary>
	/// Keeps the part before the first dot, so "12.5" gives 12. int.Parse throws on empty or
	/// non-numeric text.
	/// </summary>
	private int ParseLeadingNumber(string text)
	{
		return int.Parse(text.Split('.')[0]);
	}

	/// <summary>
	/// The network check runs first, so a key that counts as both a network and a tuner source gets
	/// the album line.
	/// </summary>
	private string ComputeDetailLine()
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			return GetDevice().NetAudio.network_player_album;
		}
		if (GetDevice().IsHDRadioSource(GetSourceKey()))
		{
			return string.Format("{0} {1} {2}", GetDevice().HDRadio.hdradio_band, GetDevice().HDRadio.hdradio_frequency, GetDevice().HDRadio.hdradio_frequency_unit);
		}
		if (GetDevice().IsTunerSource(GetSourceKey()))
		{
			return string.Format("{0} {1}", GetDevice().Tuner.tuner_frequency, GetDevice().Tuner.tuner_frequency_unit);
		}
		return string.Empty;
	}

	/// <summary>
	/// Reads the shuffle field. A null value becomes an empty string rather than null.
	/// </summary>
	internal string ComputeShuffleMode()
	{
		return GetDevice().NetAudio.network_player_shuffle?.ToLower() ?? string.Empty;
	}

	/// <summary>
	/// Despite the name, this returns the player's repeat setting, lower-cased, or an empty string
	/// when none is reported.
	/// </summary>
	internal string ComputeMediaType()
	{
		return GetDevice().NetAudio.network_player_repeat?.ToLower() ?? string.Empty;
	}

	/// <summary>
	/// The match is case-sensitive, so only exactly "ON" or "OFF" map to a value. Anything else,
	/// null included, gives an empty string.
	/// </summary>
	private string ComputePowerMode()
	{
		if (GetStandbyState() == "ON")
		{
			return "on";
		}
		if (GetStandbyState() == "OFF")
		{
			return "standby";
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns a comma-separated list of the controls offered. Network keys not listed here fall to
	/// default and get none, while tuner and HD radio sources get only next and previous.
	/// </summary>
	private string ComputeTransportControls()
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			switch (GetSourceKey())
			{
			case "FLICKR":
				return string.Empty;
			case "PANDORA":
				return "stop, pause, play, next";
			case "SIRIUSXM":
				return "stop, play, next, previous";
			case "IRADIO":
				return "stop, play";
			case "SPOTIFY":
			case "SERVER":
			case "FAVORITES":
			case "RHAPSODY":
			case "NAPSTER":
			case "BT":
			case "LASTFM":
			case "USB/IPOD":
			case "USB":
			case "USB2":
			case "IPD":
				return "stop, pause, play, next, previous";
			default:
				return string.Empty;
			}
		}
		if (GetDevice().IsHDRadioSource(GetSourceKey()))
		{
			return "next, previous";
		}
		if (GetDevice().IsTunerSource(GetSourceKey()))
		{
			return "next, previous";
		}
		return string.Empty;
	}

	private string ComputePlayMode()
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			return GetDevice().NetAudio.network_player_playback?.ToLower() ?? string.Empty;
		}
		return string.Empty;
	}

	/// <summary>
	/// Used both for RefreshState's icon text and for AddSourceItem. Any key not listed here,
	/// including one of another case, gets the music symbol.
	/// </summary>
	private FontSymbol GetSourceIconSymbol(string source)
	{
		switch (source)
		{
		case "PHONO":
			return FontSymbol.Turntable;
		case "CD":
		case "DVD":
		case "BD":
		case "CDR":
			return FontSymbol.Disc;
		case "TV":
			return FontSymbol.TV;
		case "SAT/CBL":
		case "SAT":
		case "MPLAY":
		case "VCR":
			return FontSymbol.Satellite;
		case "GAME":
			return FontSymbol.Gamepad;
		case "V.AUX":
			return FontSymbol.Video;
		case "TUNER":
			return FontSymbol.Radio;
		case "HDRADIO":
			return FontSymbol.HDRadio;
		case "SIRIUS":
		case "SIRIUSXM":
			return FontSymbol.SiriusXM;
		case "SPOTIFY":
			return FontSymbol.Spotify;
		case "PANDORA":
			return FontSymbol.Pandora;
		case "NAPSTER":
		case "RHAPSODY":
			return FontSymbol.Napster;
		case "LASTFM":
			return FontSymbol.LastFM;
		case "FLICKR":
			return FontSymbol.Photo;
		case "IRADIO":
			return FontSymbol.Cloud;
		case "SERVER":
			return FontSymbol.Server;
		case "FAVORITES":
			return FontSymbol.Heart;
		case "AUX1":
		case "AUX2":
		case "AUX3":
		case "AUX4":
		case "AUX5":
		case "AUX6":
		case "AUX7":
			return FontSymbol.Cable;
		case "NET":
		case "NET/USB":
			return FontSymbol.Globe;
		case "BT":
		case "MXPORT":
			return FontSymbol.Bluetooth;
		case "USB/IPOD":
		case "USB":
		case "USB2":
		case "IPD":
			return FontSymbol.USB;
		default:
			return FontSymbol.Music;
		}
	}

	/// <summary>
	/// Only network sources with a browsable track list get shuffle and repeat modes. Streams and
	/// every non-network source get an empty string.
	/// </summary>
	private string ComputeShuffleOptions()
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			switch (GetSourceKey())
			{
			case "FLICKR":
			case "PANDORA":
			case "SIRIUSXM":
			case "IRADIO":
				return string.Empty;
			case "SPOTIFY":
			case "SERVER":
			case "FAVORITES":
			case "RHAPSODY":
			case "NAPSTER":
			case "BT":
			case "LASTFM":
			case "USB/IPOD":
			case "USB":
			case "USB2":
			case "IPD":
				return "shuffle,repeat,repeatone";
			default:
				return string.Empty;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Null status gives null. "OFF" in any case gives "false". Every other value, not just "ON",
	/// gives "true".
	/// </summary>
	private string ComputePowerFlag()
	{
		if (GetPowerStatus() != null)
		{
			switch (GetPowerStatus().ToUpper())
			{
			default:
				return "true";
			case "OFF":
				return "false";
			case "ON":
				return "true";
			}
		}
		return null;
	}

	/// <summary>
	/// For HD radio, both parts give "artist - title", and otherwise whichever part is non-empty is
	/// used.
	/// </summary>
	private string ComputeTrackSubtitle()
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			return GetDevice().NetAudio.network_player_artist;
		}
		if (GetDevice().IsHDRadioSource(GetSourceKey()))
		{
			string artist = GetDevice().HDRadio.hdradio_artist;
			string title = GetDevice().HDRadio.hdradio_title;
			if (!string.IsNullOrEmpty(artist) && !string.IsNullOrEmpty(title))
			{
				return string.Format("{0} - {1}", artist, title);
			}
			if (!string.IsNullOrEmpty(artist))
			{
				return artist;
			}
			if (!string.IsNullOrEmpty(title))
			{
				return title;
			}
			return string.Empty;
		}
		return string.Empty;
	}

	/// <summary>
	/// Three outcomes keep unreported album art apart from absent album art: "yes" returns the art
	/// URL, a null flag falls out of the switch and returns null, and any other value returns an
	/// empty string.
	/// </summary>
	private string ComputeResumeText()
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			switch (GetDevice().NetAudio.network_player_albumart)
			{
			case "yes":
				return GetDevice().NetAudio.network_player_albumart_url;
			default:
				return string.Empty;
			case null:
				break;
			}
			return null;
		}
		return string.Empty;
	}

	private string ComputePrimaryLine()
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			return GetDevice().NetAudio.network_player_track;
		}
		if (GetDevice().IsHDRadioSource(GetSourceKey()))
		{
			return string.Empty;
		}
		if (GetDevice().IsTunerSource(GetSourceKey()))
		{
			return string.Empty;
		}
		return string.Empty;
	}

	/// <summary>
	/// Raises Connected, not a separate source-changed event.
	/// </summary>
	public void RaiseSourceChanged(EventArgs args)
	{
		Connected?.Invoke(this, args);
	}

	/// <summary>
	/// UpdateMediaItemsOnScroll passes "*", which GetMediaObject turns into the current source key.
	/// </summary>
	public void RaiseNameChanged(string container)
	{
		ServerChanged?.Invoke(this, new ServerChangedEventArgs(ServerAction.OpenContainer, container));
	}

	/// <summary>
	/// current is the absolute line under the cursor, that is, the page top plus the cursor's line.
	/// For example, top 7 with cursor 2 gives 9, and a target of 4 sends distance 5 with direction
	/// 1 (toward lower indexes). No request is sent when the cursor is already on the target.
	/// </summary>
	private async Task ScrollToLineAsync(int line, CancellationToken token)
	{
		int offset = GetDevice().NetAudio.network_browser_cursor;
		int current = GetLastPageIndex() + offset;
		int distance = Math.Abs(line - current);
		int direction = 0;
		if (line < current)
		{
			direction = 1;
		}
		if (distance > 0)
		{
			string value = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<tx><cmd id=\"1\">SetNetAudioLineScroll</cmd><direction>" + direction + "</direction><value>" + distance + "</value></tx>";
			// Nothing waits for the receiver here. Callers refresh NetAudio afterwards to see
			// where the cursor ended up.
			await GetDevice().PostRequest("/goform/AppCommand.xml", value, token);
		}
	}

	/// <summary>
	/// Maps the receiver's line type codes: "0" becomes a folder, "1" and "2" audio tracks, "3" an
	/// image, and anything else, null included, unknown.
	/// </summary>
	private void ApplyItemType(IMediaObject item, string itemType)
	{
		switch (itemType)
		{
		case "0":
			item.MediaType = MediaType.Container;
			item.FontIcon = FontSymbol.Folder;
			break;
		case "1":
			item.MediaType = MediaType.AudioTrack;
			item.FontIcon = FontSymbol.Music;
			break;
		case "2":
			item.MediaType = MediaType.AudioTrack;
			item.FontIcon = FontSymbol.Music;
			break;
		case "3":
			item.MediaType = MediaType.Image;
			item.FontIcon = FontSymbol.Photo;
			break;
		default:
			item.MediaType = MediaType.Unknown;
			item.FontIcon = FontSymbol.Headphones;
			break;
		}
	}

	/// <summary>
	/// Checks the indexes from start up to but not including start+count, ignoring any past the end
	/// of the collection. A count of zero or less gives false.
	/// </summary>
	private bool HasPendingItems(MediaBrowserItemCollection items, int start, int count)
	{
		for (int i = start; i < start + count; i++)
		{
			// "Loading..." must match the title set in CreatePlaceholderItem. Otherwise no page
			// would ever be fetched.
			if (i < items.Items.Count && items.Items[i].Title == "Loading...")
			{
				return true;
			}
		}
		return false;
	}

	public void UpdateMediaItems(MediaBrowserItemCollection items)
	{
	}

	/// <summary>
	/// Works page by page on the receiver's seven-line window.
	/// </summary>
	public async Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection items, int start, int count, CancellationToken token)
	{
		int linesPerPage = 7;
		int remainder = start % linesPerPage;
		start -= remainder;
		count += remainder;
		string currentSource = GetSourceKey();
		if (!GetDevice().IsNetSource(currentSource) || !HasPendingItems(items, start, count))
		{
			return;
		}
		// The collection was sized from the receiver's list count. A mismatch means the receiver's
		// list changed under this browser, so nothing more is written into it.
		Func<bool> isComplete = () => items.Items.Count == GetItemCount();
		int index = start;
		while (true)
		{
			int attemptCount = 0;
			// Scrolls until the receiver reports the wanted page top. The counter restarts for
			// each page, allowing five tries 250 ms apart before the error.
			while (index != GetLastPageIndex() && isComplete())
			{
				if (attemptCount > 4)
				{
					throw new Exception("D+M Scroll Error");
				}
				if (attemptCount > 0)
				{
					await Task.Delay(250, token);
				}
				await EnsurePoweredOnAsync(token);
				if (!isComplete())
				{
					// After EnsurePoweredOnAsync the list may have changed. Continuing re-tests
					// the loop condition, which then exits to the mismatch branch below.
					continue;
				}
				await ScrollToLineAsync(index, token);
				await GetDevice().RefreshNetAudio(token);
				attemptCount++;
			}
			if (!isComplete())
			{
				// UpdatePending makes the reload request happen only once per collection, however
				// many scroll calls hit the mismatch.
				if (!items.UpdatePending)
				{
					items.UpdatePending = true;
					RaiseNameChanged("*");
				}
				return;
			}
			index = GetLastPageIndex();
			// Line i of the page belongs at index top+i. Lines past the collection's end, as on a
			// short last page, are read but skipped.
			for (int i = 0; i < linesPerPage; i++)
			{
				string title = GetDevice().GetBrowserLine(i, "text");
				string itemType = GetDevice().GetBrowserLine(i, "type");
				index = GetLastPageIndex() + i;
				if (index < items.Items.Count)
				{
					items.Items[index].Title = title;
					ApplyItemType(items.Items[index], itemType);
					// InvokeMediaBrowserCommand parses this index back to scroll to the line and
					// open it.
					items.Items[index].ResourceUri = "netusbList:" + index;
				}
			}
			// After the loop, index is top+6, so this moves to the next page's top. For example, a
			// page starting at 7 continues at 14.
			index++;
			if (!(index < start + count) || !(index < GetItemCount()))
			{
				return;
			}
		}
	}

	/// <summary>
	/// Acts only when the receiver reports its browser closed. It then powers on, sends the same
	/// direct command that CreateMediaItems uses when going up a layer, and polls up to five times
	/// for the browser to report "true".
	/// </summary>
	private async Task EnsurePoweredOnAsync(CancellationToken token)
	{
		if (GetDevice().NetAudio.network_browser_isopen != "true")
		{
			await GetDevice().PowerOn(token);
			await GetDevice().SendRequest("/goform/formiPhoneAppDirect.xml?NS92", token);
			await RetryAsync(GetNetAudioReady, "true", 5, token);
		}
	}

	/// <summary>
	/// Passes a NetAudio refresh as the action between checks. RetryValueAsync below passes a zone
	/// refresh instead.
	/// </summary>
	private async Task RetryAsync(Func<string> getValue, string expected, int attempts, CancellationToken token)
	{
		await GetDevice().RetryUntil(getValue, expected, () => GetDevice().RefreshNetAudio(token), attempts, token);
	}

	private async Task RetryValueAsync(Func<string> getValue, string expected, int attempts, CancellationToken token)
	{
		await GetDevice().RetryUntil(getValue, expected, () => GetDevice().RefreshZones(token), attempts, token);
	}

	/// <summary>
	/// Waits first for the layer to reach the target, then for up to two seconds, in 200 ms steps,
	/// for the list count to differ from the previous one. A new list of the same length therefore
	/// always costs the full two seconds.
	/// </summary>
	private async Task WaitForIndexAsync(int index, int previousCount, CancellationToken token)
	{
		await RetryAsync(GetCurrentIndexText, index.ToString(), 5, token);
		DateTime startedAt = DateTime.Now;
		int attemptCount = 0;
		while (GetItemCount() == previousCount && DateTime.Now.Subtract(startedAt).TotalSeconds < 2.0)
		{
			if (attemptCount > 0)
			{
				await Task.Delay(200, token);
			}
			attemptCount++;
			await GetDevice().RefreshNetAudio(token);
		}
	}

	/// <summary>
	/// Posts stop twice, then changes the zone input and refreshes so later steps see the new
	/// source's browser state.
	/// </summary>
	private async Task SwitchSourceAsync(string source, CancellationToken token)
	{
		string stopCommand = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<tx><cmd id=\"1\">SetNetAudio</cmd><value>stop</value></tx>";
		await GetDevice().PostRequest("/goform/AppCommand.xml", stopCommand, token);
		await GetDevice().PostRequest("/goform/AppCommand.xml", stopCommand, token);
		await SelectZoneInputAsync(source, token);
		await GetDevice().RefreshNetAudio(token);
	}

	/// <summary>
	/// id is "SOURCE", "SOURCE.layer" or "SOURCE.layer.line", as built by CreatePlaceholderItem and
	/// GetMediaObject.
	/// </summary>
	public async Task<MediaBrowserItemCollection> CreateMediaItems(string id, CancellationToken token)
	{
		MediaBrowserItemCollection mediaBrowserItemCollection = MediaBrowserItemCollection.Create();
		string[] items = id.Split('.');
		string sourcePrefix = items[0];
		if (GetDevice().IsTunerSource(sourcePrefix) || GetDevice().IsHDRadioSource(sourcePrefix))
		{
			string current = GetSourceKey();
			// Only a bare tuner or HD radio key selects the input. An id with a layer part just
			// lists the presets of whatever source is active.
			if ((GetDevice().IsTunerSource(id) || GetDevice().IsHDRadioSource(id)) && id != current)
			{
				await SelectZoneInputAsync(id, token);
			}
			foreach (KeyValuePair<string, string> item in await GetDevice().GetTunerPresets(token))
			{
				mediaBrowserItemCollection.Items.Add(CreatePresetItem("tunerPreset", item.Key, item.Value));
			}
			return mediaBrowserItemCollection;
		}
		if (GetDevice().IsNetSource(sourcePrefix))
		{
			string currentPlayer = GetSourceKey();
			if (sourcePrefix != currentPlayer)
			{
				// When the zone shows NET and that changed less than 25 seconds ago, the switch is
				// skipped and the requested source is treated as current anyway.
				if (currentPlayer != "NET" || DateTime.Now.Subtract(sourceChangedAt).TotalSeconds > 25.0)
				{
					await SwitchSourceAsync(sourcePrefix, token);
				}
				currentPlayer = sourcePrefix;
				// Cutting the id down to the bare source skips the layer navigation below, so a
				// fresh switch always shows the receiver's current list.
				items = new string[1]
				{
					sourcePrefix
				};
			}
			await EnsurePoweredOnAsync(token);
			if (sourcePrefix == currentPlayer && items.Length >= 2)
			{
				int level = int.Parse(items[1]);
				int previousCount = GetItemCount();
				// Only one step is taken per call: one layer down into the given line, or one
				// layer up however far below the requested level the receiver is. A request for
				// the current layer, or for one deeper than the next, leaves the receiver where it
				// is.
				if (items.Length == 3 && level == GetCurrentIndex() + 1)
				{
					int target = GetCurrentIndex() + 1;
					await ScrollToLineAsync(int.Parse(items[2]), token);
					await GetDevice().SendRequest("/goform/formiPhoneAppNetAudioCommand.xml?CurRight", token);
					await WaitForIndexAsync(target, previousCount, token);
				}
				else if (level < GetCurrentIndex())
				{
					int target = GetCurrentIndex() - 1;
					await GetDevice().SendRequest("/goform/formiPhoneAppDirect.xml?NS92", token);
					await WaitForIndexAsync(target, previousCount, token);
				}
			}
			for (int i = 0; i < GetItemCount(); i++)
			{
				mediaBrowserItemCollection.Items.Add(CreatePlaceholderItem(currentPlayer, i.ToString(), i.ToString()));
			}
			// The page top is rounded down to a multiple of seven. For example, 17 gives 14, so
			// the browser starts on the page boundaries UpdateMediaItemsOnScroll uses.
			int position = GetLastPageIndex();
			position -= position % 7;
			mediaBrowserItemCollection.InitialPosition = position;
			mediaBrowserItemCollection.CustomTitle = GetDevice().NetAudio.network_title;
			// The receiver's variables show the list's entry count and title.
			GetDevice().UpdateVariables();
		}
		return mediaBrowserItemCollection;
	}

	/// <summary>
	/// The "kind:id" form is what InvokeMediaBrowserCommand splits to send the preset.
	/// </summary>
	private IMediaObject CreatePresetItem(string kind, string id, string title)
	{
		MediaObject mediaObject = new MediaObject();
		mediaObject.Title = title;
		mediaObject.Id = id;
		mediaObject.ResourceUri = string.Format("{0}:{1}", kind, id);
		mediaObject.MediaType = MediaType.AudioTrack;
		mediaObject.FontIcon = FontSymbol.Antenna;
		return mediaObject;
	}

	private IMediaObject CreatePlaceholderItem(string player, string index, string label)
	{
		return new MediaObject
		{
			Title = "Loading...",
			Id = $"{player}.{GetCurrentIndex() + 1}.{index}",
			ParentId = $"{player}.{GetCurrentIndex()}",
			MediaType = MediaType.Unknown
		};
	}

	/// <summary>
	/// Returns null for null, so GetMediaObject's IsNetSource check receives null rather than
	/// throwing here.
	/// </summary>
	private string GetSourcePrefix(string id)
	{
		if (id == null)
		{
			return null;
		}
		return id.Split('.')[0];
	}

	/// <summary>
	/// For a network source other than the active one, this returns fixed layer 0 and 1 ids without
	/// contacting the receiver. Otherwise the ids come from the current source and layer, for
	/// example "SERVER.2" and "SERVER.3" at layer 3.
	/// </summary>
	public async Task<IMediaObject> GetMediaObject(string id, CancellationToken token)
	{
		if (id == "*")
		{
			id = GetSourceKey();
		}
		string currentPlayer = GetSourceKey();
		string sourcePrefix = GetSourcePrefix(id);
		if (GetDevice().IsNetSource(sourcePrefix))
		{
			if (sourcePrefix != currentPlayer)
			{
				return new MediaObject
				{
					ParentId = $"{sourcePrefix}.{0}",
					Id = $"{sourcePrefix}.{1}"
				};
			}
			await EnsurePoweredOnAsync(token);
		}
		return new MediaObject
		{
			ParentId = $"{currentPlayer}.{GetCurrentIndex() - 1}",
			Id = $"{currentPlayer}.{GetCurrentIndex()}"
		};
	}

	private async Task SelectZoneInputAsync(string input, CancellationToken token)
	{
		DMReceiverAttribute inputFunction;
		string command;
		// Any source name other than "1", "2" or "3" throws before the device is touched.
		switch (GetSourceName())
		{
		case "1":
			inputFunction = DMReceiverAttribute.zone1_source;
			command = "SI" + input;
			break;
		case "2":
			inputFunction = DMReceiverAttribute.zone2_source;
			command = "Z2" + input;
			break;
		case "3":
			inputFunction = DMReceiverAttribute.zone3_source;
			command = "Z3" + input;
			break;
		default:
			throw new NotSupportedException();
		}
		// The zone's input is updated before the command is confirmed so the UI switches at once.
		// If sending fails or the source key never matches within 15 polls, the catch puts back
		// the previous input.
		GetDevice().SetValue(inputFunction, input);
		try
		{
			await GetDevice().SendRequest(string.Format("/goform/formiPhoneAppDirect.xml?{0}", command), token);
			// Polls this zone's source key, refreshing zones between tries, up to 15 times. The
			// catch absorbs every exception, cancellation included, so callers go on after a
			// failed switch.
			await RetryValueAsync(ReadSourceKey, input, 15, token);
		}
		catch
		{
			GetDevice().SetValue(inputFunction, GetSourceKey());
		}
	}

	/// <summary>
	/// Dispatches on the item's ResourceUri prefix. Any other URI is taken to be an input key as
	/// stored by AddSourceItem. The device's current token is used, since none is passed in.
	/// </summary>
	public async Task InvokeMediaBrowserCommand(string serverId, IMediaServer context, IMediaObject container, IMediaObject item, int index)
	{
		CancellationToken cancellationToken = GetDevice().CurrentCancellationToken;
		string resourceUri = item.ResourceUri;
		if (resourceUri.StartsWith("tunerPreset:"))
		{
			string value = resourceUri.Replace("tunerPreset:", "");
			// The preset command depends on whether the zone is currently on HD radio, not on
			// which list the preset came from.
			if (GetDevice().IsHDRadioSource(GetSourceKey()))
			{
				await GetDevice().SendRequest(string.Format("/goform/formiPhoneAppDirect.xml?TPHD{0}", value), cancellationToken);
			}
			else
			{
				await GetDevice().SendRequest(string.Format("/goform/formiPhoneAppDirect.xml?TPAN{0}", value), cancellationToken);
			}
		}
		else if (resourceUri.StartsWith("netusbList:"))
		{
			int line = int.Parse(resourceUri.Replace("netusbList:", ""));
			await EnsurePoweredOnAsync(cancellationToken);
			await ScrollToLineAsync(line, cancellationToken);
			await GetDevice().SendRequest("/goform/formiPhoneAppNetAudioCommand.xml?CurRight", cancellationToken);
		}
		else
		{
			await SelectZoneInputAsync(resourceUri, cancellationToken);
		}
		// The receiver's status after the command.
		await GetDevice().RefreshNetAudio(cancellationToken);
	}

	/// <summary>
	/// Title is the input's display name, and ResourceUri keeps the raw key for
	/// InvokeMediaBrowserCommand.
	/// </summary>
	private void AddSourceItem(MediaBrowserItemCollection collection, string title, string source)
	{
		MediaObject mediaObject = new MediaObject();
		mediaObject.Title = title;
		mediaObject.ResourceUri = source;
		mediaObject.FontIcon = GetSourceIconSymbol(source);
		if (Enumerable.Contains(BrowsableSources, source))
		{
			mediaObject.MediaType = MediaType.Container;
			mediaObject.Id = source;
			mediaObject.Server = Name;
		}
		else
		{
			mediaObject.MediaType = MediaType.AudioTrack;
		}
		collection.Items.Add(mediaObject);
	}

	public Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
	{
		// NET is hidden only when the receiver lists its network sources one by one (HidesNet).
		// FLICKR and IPD are never listed here.
		string[] excluded = (GetDevice().HidesNet ? new string[3] { "FLICKR", "IPD", "NET" } : new string[2] { "FLICKR", "IPD" });
		MediaBrowserItemCollection mediaBrowserItemCollection = MediaBrowserItemCollection.Create();
		// ToList makes a copy, so inserting HDRADIO does not change the shared
		// DMReceiver.InputOrder. InputOrder needs at least eight entries or the Insert throws.
		List<string> knownOrder = Enumerable.ToList(DMReceiver.InputOrder);
		knownOrder.Insert(8, "HDRADIO");
		foreach (string key in knownOrder)
		{
			if (GetDevice().Inputs.ContainsKey(key) && !Enumerable.Contains(excluded, key))
			{
				AddSourceItem(mediaBrowserItemCollection, GetDevice().Inputs[key], key);
			}
		}
		// Inputs outside the known order follow, in the dictionary's own enumeration order, with
		// the same exclusions.
		foreach (KeyValuePair<string, string> input in GetDevice().Inputs)
		{
			if (!knownOrder.Contains(input.Key) && !Enumerable.Contains(excluded, input.Key))
			{
				AddSourceItem(mediaBrowserItemCollection, input.Value, input.Key);
			}
		}
		return Task.FromResult(mediaBrowserItemCollection);
	}

	/// <summary>
	/// Every item gets the same command, whatever the server or container.
	/// </summary>
	public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
	{
		return "PlayNow";
	}

	/// <summary>
	/// For network, tuner and HD radio sources, a new record naming this zone and its source
	/// replaces the one given. For any other source the given info is returned unchanged.
	/// </summary>
	public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
	{
		if (GetDevice().IsNetSource(GetSourceKey()))
		{
			return new NowPlayingInfo(Name, GetSourceKey());
		}
		if (GetDevice().IsTunerSource(GetSourceKey()))
		{
			return new NowPlayingInfo(Name, GetSourceKey());
		}
		if (GetDevice().IsHDRadioSource(GetSourceKey()))
		{
			return new NowPlayingInfo(Name, GetSourceKey());
		}
		return info;
	}

	/// <summary>
	/// This and the two getters below feed the retry helpers, which compare their results as
	/// strings.
	/// </summary>
	private string GetNetAudioReady()
	{
		return GetDevice().NetAudio.network_browser_isopen;
	}

	private string GetCurrentIndexText()
	{
		return GetDevice().NetAudio.network_browser_layer.ToString();
	}

	private string ReadSourceKey()
	{
		return GetSourceKey();
	}
}
