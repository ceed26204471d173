/*
 * Builds the YamahaMusicCastVariable objects that the base DeviceVariableFactory asks for,
 * choosing the attribute from the numeric device Id. Ids 1 to 4 select the plain attribute or its
 * _2, _3 or _4 variant. Most methods fall back to the plain attribute for any other value ParseInt
 * returns. Sound mode and supported sound modes instead return null for every id except 1.
 * Shuffle, color, repeat mode, playback status, color temperature and media command variables are
 * passed on to base helpers, which produce the returned object.
 */
using System.Collections.Generic;
using AlveMex.Data;

/// <summary>
/// Each override follows one pattern: start from the id-1 attribute, switch on ParseInt(device.Id),
/// and wrap the chosen attribute in a new variable instance. Adding an id 5 means adding a case to
/// every switch, or it silently gets the id-1 attribute.
/// </summary>
internal sealed class MusicCastVariableFactory : DeviceVariableFactory
{
	public MusicCastVariableFactory()
	{
	}

	/// <summary>
	/// For example, Id "3" gives VolumeDecibel_3, while an id of 7 matches no case and keeps
	/// VolumeDecibel.
	/// </summary>
	protected override BaseDeviceVariable CreateVolumeDecibel(Device device)
	{
		// This initializer is the fallback, because the switch below has no default branch. It
		// also keeps the variable definitely assigned for the compiler.
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.VolumeDecibel;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.VolumeDecibel; break;
			case 2: attribute = YamahaMusicCastAttribute.VolumeDecibel_2; break;
			case 3: attribute = YamahaMusicCastAttribute.VolumeDecibel_3; break;
			case 4: attribute = YamahaMusicCastAttribute.VolumeDecibel_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Only id 1 has a sound-mode attribute, so ids 2 to 4 and any other value get null rather than
	/// a variable.
	/// </summary>
	protected override BaseDeviceVariable CreateSoundMode(Device device)
	{
		// No initializer is needed here, because the default branch returns before the variable is
		// read.
		YamahaMusicCastAttribute attribute;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.SoundMode; break;
			default: return null;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Like sound mode, this is limited to id 1, and every other id yields null.
	/// </summary>
	protected override BaseDeviceVariable CreateSupportedSoundModes(Device device)
	{
		YamahaMusicCastAttribute attribute;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.SupportedSoundModes; break;
			default: return null;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Ids 1 to 4 map to Bass through Bass_4, and other ids fall back to Bass.
	/// </summary>
	protected override BaseDeviceVariable CreateBass(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Bass;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.Bass; break;
			case 2: attribute = YamahaMusicCastAttribute.Bass_2; break;
			case 3: attribute = YamahaMusicCastAttribute.Bass_3; break;
			case 4: attribute = YamahaMusicCastAttribute.Bass_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Ids outside 1 to 4 fall back to Treble.
	/// </summary>
	protected override BaseDeviceVariable CreateTreble(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Treble;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.Treble; break;
			case 2: attribute = YamahaMusicCastAttribute.Treble_2; break;
			case 3: attribute = YamahaMusicCastAttribute.Treble_3; break;
			case 4: attribute = YamahaMusicCastAttribute.Treble_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// The raw variable is not returned directly but handed to CreateShuffleVariable, whose result
	/// is what callers receive.
	/// </summary>
	protected override BaseDeviceVariable CreatePlaybackShuffle(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Shuffle;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.Shuffle; break;
			case 2: attribute = YamahaMusicCastAttribute.Shuffle_2; break;
			case 3: attribute = YamahaMusicCastAttribute.Shuffle_3; break;
			case 4: attribute = YamahaMusicCastAttribute.Shuffle_4; break;
		}

		var variable = new YamahaMusicCastVariable { Attribute = attribute };
		return CreateShuffleVariable(variable);
	}

	/// <summary>
	/// Returns a RemappedVariable built by CreateColorVariable around the raw color attribute,
	/// rather than the plain variable.
	/// </summary>
	protected override RemappedVariable CreateColor(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Color;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.Color; break;
			case 2: attribute = YamahaMusicCastAttribute.Color_2; break;
			case 3: attribute = YamahaMusicCastAttribute.Color_3; break;
			case 4: attribute = YamahaMusicCastAttribute.Color_4; break;
		}

		var variable = new YamahaMusicCastVariable { Attribute = attribute };
		return CreateColorVariable(variable);
	}

	/// <summary>
	/// Ids 1 to 4 map to Volume through Volume_4, and other ids fall back to Volume.
	/// </summary>
	protected override BaseDeviceVariable CreateVolume(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Volume;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.Volume; break;
			case 2: attribute = YamahaMusicCastAttribute.Volume_2; break;
			case 3: attribute = YamahaMusicCastAttribute.Volume_3; break;
			case 4: attribute = YamahaMusicCastAttribute.Volume_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// The chosen repeat-mode variable is wrapped by CreateRepeatModeVariable before it is
	/// returned.
	/// </summary>
	protected override BaseDeviceVariable CreatePlaybackRepeatMode(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.RepeatMode;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.RepeatMode; break;
			case 2: attribute = YamahaMusicCastAttribute.RepeatMode_2; break;
			case 3: attribute = YamahaMusicCastAttribute.RepeatMode_3; break;
			case 4: attribute = YamahaMusicCastAttribute.RepeatMode_4; break;
		}

		var variable = new YamahaMusicCastVariable { Attribute = attribute };
		return CreateRepeatModeVariable(variable);
	}

	/// <summary>
	/// The play-status variable is wrapped by CreatePlaybackStatusVariable, so the returned object
	/// comes from that helper.
	/// </summary>
	protected override BaseDeviceVariable CreatePlaybackStatus(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.PlayStatus;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.PlayStatus; break;
			case 2: attribute = YamahaMusicCastAttribute.PlayStatus_2; break;
			case 3: attribute = YamahaMusicCastAttribute.PlayStatus_3; break;
			case 4: attribute = YamahaMusicCastAttribute.PlayStatus_4; break;
		}

		var variable = new YamahaMusicCastVariable { Attribute = attribute };
		return CreatePlaybackStatusVariable(variable);
	}

	/// <summary>
	/// Ids outside 1 to 4 fall back to AudioAlbum.
	/// </summary>
	protected override BaseDeviceVariable CreateTrackAlbum(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.AudioAlbum;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.AudioAlbum; break;
			case 2: attribute = YamahaMusicCastAttribute.AudioAlbum_2; break;
			case 3: attribute = YamahaMusicCastAttribute.AudioAlbum_3; break;
			case 4: attribute = YamahaMusicCastAttribute.AudioAlbum_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// The album art URI is read through the CoverUrl attribute for the matching id.
	/// </summary>
	protected override BaseDeviceVariable CreateTrackAlbumArtUri(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.CoverUrl;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.CoverUrl; break;
			case 2: attribute = YamahaMusicCastAttribute.CoverUrl_2; break;
			case 3: attribute = YamahaMusicCastAttribute.CoverUrl_3; break;
			case 4: attribute = YamahaMusicCastAttribute.CoverUrl_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Ids outside 1 to 4 fall back to Artist.
	/// </summary>
	protected override BaseDeviceVariable CreateTrackArtist(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Artist;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.Artist; break;
			case 2: attribute = YamahaMusicCastAttribute.Artist_2; break;
			case 3: attribute = YamahaMusicCastAttribute.Artist_3; break;
			case 4: attribute = YamahaMusicCastAttribute.Artist_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Ids outside 1 to 4 fall back to InputSource.
	/// </summary>
	protected override BaseDeviceVariable CreateInputSource(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.InputSource;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.InputSource; break;
			case 2: attribute = YamahaMusicCastAttribute.InputSource_2; break;
			case 3: attribute = YamahaMusicCastAttribute.InputSource_3; break;
			case 4: attribute = YamahaMusicCastAttribute.InputSource_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// The track source is served by the same input-source attribute. Each call still creates a
	/// separate variable instance through CreateInputSource.
	/// </summary>
	protected override BaseDeviceVariable CreateTrackSource(Device device)
	{
		return CreateInputSource(device);
	}

	/// <summary>
	/// Ids outside 1 to 4 fall back to Title.
	/// </summary>
	protected override BaseDeviceVariable CreateTrackTitle(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Title;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.Title; break;
			case 2: attribute = YamahaMusicCastAttribute.Title_2; break;
			case 3: attribute = YamahaMusicCastAttribute.Title_3; break;
			case 4: attribute = YamahaMusicCastAttribute.Title_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Media commands are sent through the SimpleIR attribute chosen by id, and other ids fall back
	/// to SimpleIR.
	/// </summary>
	protected override BaseDeviceVariable CreateMediaCommand(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.SimpleIR;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.SimpleIR; break;
			case 2: attribute = YamahaMusicCastAttribute.SimpleIR_2; break;
			case 3: attribute = YamahaMusicCastAttribute.SimpleIR_3; break;
			case 4: attribute = YamahaMusicCastAttribute.SimpleIR_4; break;
		}

		return new YamahaMusicCastVariable
		{
			Attribute = attribute
		};
	}

	/// <summary>
	/// Pairs two attributes, the IR command list and the source list, with a list of command names.
	/// All three go to CreateCommandListVariable.
	/// </summary>
	protected override BaseDeviceVariable CreateSupportedMediaCommands(Device device)
	{
		// Both attributes start at their id-1 values, so an id outside 1 to 4 gets the id-1
		// attributes. It keeps only the six base commands, because the extra commands are added
		// only in case 1.
		YamahaMusicCastAttribute commandsAttribute = YamahaMusicCastAttribute.SimpleIRList;
		YamahaMusicCastAttribute sourcesAttribute = YamahaMusicCastAttribute.Sources;

		// These six commands are offered for every id.
		var commands = new List<string>
		{
			"PowerOff",
			"PowerOn",
			"PowerToggle",
			"VolumeUp",
			"VolumeDown",
			"Mute"
		};

		switch (ParseInt(device.Id))
		{
			// Only id 1 extends the list, adding 17 menu, navigation and mode commands, for 23 in
			// total.
			case 1:
				commandsAttribute = YamahaMusicCastAttribute.SimpleIRList;
				sourcesAttribute = YamahaMusicCastAttribute.Sources;

				commands.AddRange(new string[] {
					"Menu",
					"Info",
					"Option",
					"Setup",
					"DirectionUp",
					"DirectionLeft",
					"DirectionRight",
					"DirectionDown",
					"Select",
					"Back",
					"ModeMovie",
					"ModeMusic",
					"ModeGame",
					"ModePure",
					"ModeDirect",
					"ModeUp",
					"ModeDown"
				});
				break;
			// Ids 2 to 4 change only the two attributes and keep the six base commands.
			case 2:
				commandsAttribute = YamahaMusicCastAttribute.SimpleIRList_2;
				sourcesAttribute = YamahaMusicCastAttribute.Sources_2;
				break;
			case 3:
				commandsAttribute = YamahaMusicCastAttribute.SimpleIRList_3;
				sourcesAttribute = YamahaMusicCastAttribute.Sources_3;
				break;
			case 4:
				commandsAttribute = YamahaMusicCastAttribute.SimpleIRList_4;
				sourcesAttribute = YamahaMusicCastAttribute.Sources_4;
				break;
		}

		// Two separate variables are created, one reading the command list and one reading the
		// sources for the same id.
		var commandsVariable = new YamahaMusicCastVariable { Attribute = commandsAttribute };
		var sourcesVariable = new YamahaMusicCastVariable { Attribute = sourcesAttribute };

		// The base helper receives both variables together with the final command list.
		return CreateCommandListVariable(commandsVariable, sourcesVariable, commands);
	}

	/// <summary>
	/// Returns a RemappedVariable from CreateColorTemperatureVariable, and ids outside 1 to 4 keep
	/// ColorTemperature.
	/// </summary>
	protected override RemappedVariable CreateColorTemperature(Device device)
	{
		YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.ColorTemperature;

		switch (ParseInt(device.Id))
		{
			case 1: attribute = YamahaMusicCastAttribute.ColorTemperature; break;
			case 2: attribute = YamahaMusicCastAttribute.ColorTemperature_2; break;
			case 3: attribute = YamahaMusicCastAttribute.ColorTemperature_3; break;
			case 4: attribute = YamahaMusicCastAttribute.ColorTemperature_4; break;
		}

		var variable = new YamahaMusicCastVariable { Attribute = attribute };
		return CreateColorTemperatureVariable(variable);
	}
}
