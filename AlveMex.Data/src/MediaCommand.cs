/*
 * Command names as string constants, each value spelled the same as its identifier, so commands
 * can be stored, compared and sent as plain text without a lookup table.
 */
namespace AlveMex.Data
{
	public class MediaCommand
	{
		/// <summary>
		/// Power has explicit on and off commands as well as the toggle.
		/// </summary>
		public const string PowerOff = "PowerOff";
		public const string PowerOn = "PowerOn";
		public const string PowerToggle = "PowerToggle";
		public const string Menu = "Menu";
		public const string List = "List";
		public const string Guide = "Guide";
		public const string Info = "Info";
		public const string Option = "Option";
		public const string Setup = "Setup";
		public const string Exit = "Exit";
		/// <summary>
		/// Volume comes as an up and down pair, while Mute is a single command.
		/// </summary>
		public const string VolumeUp = "VolumeUp";
		public const string VolumeDown = "VolumeDown";
		public const string Mute = "Mute";
		/// <summary>
		/// The four directions together with Select and Back form the navigation set.
		/// </summary>
		public const string DirectionUp = "DirectionUp";
		public const string DirectionLeft = "DirectionLeft";
		public const string DirectionDown = "DirectionDown";
		public const string DirectionRight = "DirectionRight";
		public const string Select = "Select";
		public const string Back = "Back";
		public const string ChannelUp = "ChannelUp";
		public const string ChannelDown = "ChannelDown";
		public const string PrevChannel = "PrevChannel";
		public const string Rewind = "Rewind";
		public const string Play = "Play";
		public const string Pause = "Pause";
		public const string FastForward = "FastForward";
		public const string SkipBackward = "SkipBackward";
		public const string SkipForward = "SkipForward";
		public const string Stop = "Stop";
		public const string Record = "Record";
		public const string Red = "Red";
		public const string Green = "Green";
		public const string Yellow = "Yellow";
		public const string Blue = "Blue";
		/// <summary>
		/// Digit keys are named Number0 through Number9 rather than bare digits, so every value
		/// here begins with a letter.
		/// </summary>
		public const string Number1 = "Number1";
		public const string Number2 = "Number2";
		public const string Number3 = "Number3";
		public const string Number4 = "Number4";
		public const string Number5 = "Number5";
		public const string Number6 = "Number6";
		public const string Number7 = "Number7";
		public const string Number8 = "Number8";
		public const string Number9 = "Number9";
		public const string Number0 = "Number0";
		public const string Hyphen = "Hyphen";
		public const string NumberEnter = "NumberEnter";
		public const string Return = "Return";
		/// <summary>
		/// Repeat has three separate commands and shuffle two, one for each state rather than a
		/// single toggle.
		/// </summary>
		public const string RepeatAll = "RepeatAll";
		public const string RepeatOff = "RepeatOff";
		public const string RepeatOne = "RepeatOne";
		public const string ShuffleOff = "ShuffleOff";
		public const string ShuffleOn = "ShuffleOn";
		public const string Home = "Home";
		/// <summary>
		/// The five named modes stand beside ModeUp and ModeDown, which name no particular mode.
		/// </summary>
		public const string ModeMovie = "ModeMovie";
		public const string ModeMusic = "ModeMusic";
		public const string ModeGame = "ModeGame";
		public const string ModePure = "ModePure";
		public const string ModeDirect = "ModeDirect";
		public const string ModeUp = "ModeUp";
		public const string ModeDown = "ModeDown";
	}
}
