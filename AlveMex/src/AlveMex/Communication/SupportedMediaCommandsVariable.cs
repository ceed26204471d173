/*
 * Derives a sorted list of supported media command names from two other variables, one listing
 * play modes and one listing playback actions, plus any commands the data always supports. The
 * constructor computes the value once and subscribes to changes of both source variables,
 * recomputing on each change. Dispose removes those subscriptions. The variable is read-only from
 * the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
	internal class SupportedMediaCommandsVariable : IInternalVariable
	{
		public new MPSupportedMediaCommandsVariable Data => base.Data as MPSupportedMediaCommandsVariable;

		public string PlayModesVariable { get; }
		public string PlaybackActionsVariable { get; }

		public SupportedMediaCommandsVariable(MPSupportedMediaCommandsVariable variableData) : base(variableData)
		{
			this.PlaybackActionsVariable = variableData.PlaybackActionsVariable.Name;
			this.PlayModesVariable = variableData.PlayModesVariable.Name;
			this.UpdateVariableValue();
			DeviceService.Current?.AddVariableChanged(PlaybackActionsVariable, OnPlaybackActionsVariableChanged);
			DeviceService.Current?.AddVariableChanged(PlayModesVariable, OnPlayModesVariableChanged);
		}

		public override IEnumerable<BaseDeviceVariable> GetChildVariables()
		{
			yield return Service.GetVariable(this.PlaybackActionsVariable);
			yield return Service.GetVariable(this.PlayModesVariable);
		}

		public override void Dispose()
		{
			base.Dispose();
			DeviceService.Current?.RemoveVariableChanged(PlaybackActionsVariable, OnPlaybackActionsVariableChanged);
			DeviceService.Current?.RemoveVariableChanged(PlayModesVariable, OnPlayModesVariableChanged);
		}

		void OnPlaybackActionsVariableChanged(object sender, VariableChangedArgs e)
		{
			this.UpdateVariableValue();
		}

		void OnPlayModesVariableChanged(object sender, VariableChangedArgs e)
		{
			this.UpdateVariableValue();
		}

		void UpdateVariableValue()
		{
			// Both values are comma-separated lists, and a null value contributes no commands.
			var playmodes = DeviceService.Current.GetVariableValue(this.PlayModesVariable);
			var playbackActions = DeviceService.Current.GetVariableValue(this.PlaybackActionsVariable);
			var commands = new List<string>();
			if (this.Data?.AlwaysSupportedMediaCommands != null)
			{
				commands.AddRange(this.Data.AlwaysSupportedMediaCommands);
			}
			if (playmodes != null)
			{
				// This is a substring test, so a list holding only repeatone also adds RepeatOff.
				// For example, "repeat, shuffle" yields RepeatOff, RepeatAll, ShuffleOff and
				// ShuffleOn.
				if (playmodes.Contains("repeat")) commands.Add("RepeatOff");
				foreach (var item in playmodes.Split(','))
				{
					switch (item.Trim())
					{
						case "repeat":
							commands.Add("RepeatAll");
							break;
						case "repeatone":
							commands.Add("RepeatOne");
							break;
						case "shuffle":
							commands.Add("ShuffleOff");
							commands.Add("ShuffleOn");
							break;
						default:
							break;
					}
				}
			}
			if (playbackActions != null)
			{
				// Entries are trimmed and unknown ones ignored; next becomes SkipForward and
				// previous becomes SkipBackward.
				foreach (var item in playbackActions.Split(','))
				{
					switch (item.Trim())
					{
						case "stop":
							commands.Add("Stop");
							break;
						case "pause":
							commands.Add("Pause");
							break;
						case "play":
							commands.Add("Play");
							break;
						case "next":
							commands.Add("SkipForward");
							break;
						case "previous":
							commands.Add("SkipBackward");
							break;
						default:
							break;
					}
				}
			}
			// Sorting makes the stored array independent of the order of entries in the source
			// lists.
			commands.Sort();
			this.SetVariable(commands.ToArray());
		}

		public override Task SetVariableFromView(string value)
		{
			// Setting from the view always throws, since the value is only derived from the source
			// variables.
			throw new NotSupportedException();
		}
	}
}
