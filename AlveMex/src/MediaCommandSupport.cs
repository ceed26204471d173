/*
 * Maintains the list of media commands a player supports, as a sorted string array held in this
 * variable's value. The constructor records the names of two hub variables, builds the list once,
 * then subscribes to both so a change to either rebuilds it. Each rebuild starts from the
 * handler's always-supported commands and adds commands derived from comma-separated tokens in the
 * two variables' text. Activate drops both subscriptions.
 */
using System;
using System.Collections.Generic;
using AlveMex.Data;

internal sealed class MediaCommandSupport : RemoteCommandBase
{
    private readonly String _actionsVariableName;
    private readonly String _modeVariableName;

    public MediaCommandSupport(MPSupportedMediaCommandsVariable mediaKeysVariable) : base(mediaKeysVariable)
    {
        // Names are captured once here; the subscribe and unsubscribe calls rely on getting the
        // same strings back from the getters.
        _actionsVariableName = mediaKeysVariable.PlaybackActionsVariable.Name;
        _modeVariableName = mediaKeysVariable.PlayModesVariable.Name;

        this.UpdateMPMediaKeys();

        DeviceHub.GetInstance()?.Subscribe(this.GetPlaybackActionsName(), this.OnActionsVariableChanged);
        DeviceHub.GetInstance()?.Subscribe(this.GetPlayModesName(), this.OnModesVariableChanged);
    }

    public MPSupportedMediaCommandsVariable Handler()
    {
        // Returns null when the wrapped variable is of another type, and the rebuild then skips
        // the always-supported commands.
        return this.Variable as MPSupportedMediaCommandsVariable;
    }

    public String GetPlayModesName()
    {
        return _modeVariableName;
    }

    public String GetPlaybackActionsName()
    {
        return _actionsVariableName;
    }

    public override IEnumerable<VariableBase> EnumerateAncestors()
    {
        return new VariableBase[] {};
    }

    public override void Activate()
    {
        base.Activate();

        // Removes the handlers added in the constructor after base activation, so later changes to
        // either variable no longer rebuild the list.
        DeviceHub.GetInstance()?.Unsubscribe(this.GetPlaybackActionsName(), this.OnActionsVariableChanged);
        DeviceHub.GetInstance()?.Unsubscribe(this.GetPlayModesName(), this.OnModesVariableChanged);
    }

    void OnActionsVariableChanged(Object sender, ChangeEventArgs2 args)
    {
        this.UpdateMPMediaKeys();
    }

    void OnModesVariableChanged(Object sender, ChangeEventArgs2 args)
    {
        this.UpdateMPMediaKeys();
    }

    void UpdateMPMediaKeys()
    {
        List<String> keys;
        // The play-modes variable's text feeds the repeat and shuffle tokens below, and the
        // playback-actions variable's text feeds the transport tokens.
        String playbackActions = DeviceHub.GetInstance().GetVariableText(this.GetPlayModesName());
        String playModesActions = DeviceHub.GetInstance().GetVariableText(this.GetPlaybackActionsName());

        keys = new List<String>();

        if (this.Handler()?.AlwaysSupportedMediaCommands != null)
        {
            keys.AddRange(this.Handler().AlwaysSupportedMediaCommands);
        }

        if (playbackActions != null)
        {
            // This is a substring test, so any token containing repeat, even repeatone alone, adds
            // RepeatOff once. For example, "repeat, shuffle" yields RepeatOff, RepeatAll,
            // ShuffleOff and ShuffleOn.
            if (playbackActions.Contains("repeat"))
            {
                keys.Add("RepeatOff");
            }

            foreach (var value in playbackActions.Split(','))
            {
                // Tokens are trimmed, so spaces after commas are allowed. Unknown tokens are
                // ignored, and repeated tokens add repeated entries.
                switch (value.Trim())
                {
                    case "repeat":
                        keys.Add("RepeatAll");
                        break;
                    case "repeatone":
                        keys.Add("RepeatOne");
                        break;
                    case "shuffle":
                        keys.Add("ShuffleOff");
                        keys.Add("ShuffleOn");
                        break;
                }
            }
        }

        if (playModesActions != null)
        {
            foreach (var value in playModesActions.Split(','))
            {
                switch (value.Trim())
                {
                    case "stop":
                        keys.Add("Stop");
                        break;
                    case "pause":
                        keys.Add("Pause");
                        break;
                    case "play":
                        keys.Add("Play");
                        break;
                    case "next":
                        keys.Add("SkipForward");
                        break;
                    case "previous":
                        keys.Add("SkipBackward");
                        break;
                }
            }
        }

        // Sorting with the default string comparer keeps the stored order independent of token
        // order in the source text.
        keys.Sort();

        this.SetValue(keys.ToArray());
    }

    public override System.Threading.Tasks.Task ExecuteAsync(String command)
    {
        // The list is derived state only; commands are not executed through this object.
        throw new NotSupportedException();
    }
}
