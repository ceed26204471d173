/*
 * Builds the variables for a satellite box device, each addressed by the unchanged device Id plus
 * a fixed attribute name such as "power", "command" or "channel_name". Power and command values
 * are wrapped in RemappedVariable objects whose mappings translate the box's lowercase key names
 * into common names. The supported-command list is a LocalVariable holding a fixed array built in
 * code rather than read from the box. The channel name, number and program title variables carry
 * no mappings.
 */
using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds satellite box variables addressed by the device Id together with an attribute name.
    /// </summary>
    class DirectvVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Custom attributes are given a "$." prefix, so "foo" becomes "$.foo". Fixed attributes
        /// below are used without the prefix.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string deviceId, string attribute)
        {
            // Identifier takes the whole device.Id as it stands; nothing here splits it into
            // parts, unlike the thermostat generator's ':' parsing.
            return new AlveMex.Data.DirectvVariable
            {
                Identifier = device.Id,
                Attribute = "$." + attribute
            };
        }

        /// <summary>
        /// The box reports power as lowercase "off" or "on", which is mapped to the common Off or
        /// On.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            // The raw DirectvVariable is wrapped, so the mapped Off or On is exposed in place of
            // the box's own text.
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.DirectvVariable
            {
                Identifier = device.Id,
                Attribute = "power"
            });
            variable.AddMapping("off", "Off");
            variable.AddMapping("on", "On");
            return variable;
        }

        /// <summary>
        /// Maps the box's key names to common command names. The numeric keys "0" to "9" become
        /// Number0 to Number9.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            // Uses the same Id-plus-attribute addressing as power, but on "command". Each
            // AddMapping below pairs a box key with a common name, so the key "chanup" is seen as
            // ChannelUp.
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.DirectvVariable
            {
                Identifier = device.Id,
                Attribute = "command"
            });
            variable.AddMapping("poweroff", "PowerOff");
            variable.AddMapping("poweron", "PowerOn");
            // "power" toggles power, while "poweroff" and "poweron" set power explicitly.
            variable.AddMapping("power", "PowerToggle");
            variable.AddMapping("menu", "Menu");
            variable.AddMapping("list", "List");
            variable.AddMapping("guide", "Guide");
            variable.AddMapping("info", "Info");
            variable.AddMapping("exit", "Exit");
            variable.AddMapping("up", "DirectionUp");
            variable.AddMapping("left", "DirectionLeft");
            variable.AddMapping("down", "DirectionDown");
            variable.AddMapping("right", "DirectionRight");
            variable.AddMapping("select", "Select");
            variable.AddMapping("back", "Back");
            // "chanup" and "chandown" step the channel. "prev" below is PrevChannel, not a track
            // skip.
            variable.AddMapping("chanup", "ChannelUp");
            variable.AddMapping("chandown", "ChannelDown");
            variable.AddMapping("prev", "PrevChannel");
            // "rew" and "ffwd" are Rewind and FastForward. "replay" and "advance" are the skip
            // pair, SkipBackward and SkipForward, so the two pairs should not be swapped.
            variable.AddMapping("rew", "Rewind");
            variable.AddMapping("play", "Play");
            variable.AddMapping("pause", "Pause");
            variable.AddMapping("ffwd", "FastForward");
            variable.AddMapping("replay", "SkipBackward");
            variable.AddMapping("advance", "SkipForward");
            variable.AddMapping("stop", "Stop");
            variable.AddMapping("record", "Record");
            variable.AddMapping("red", "Red");
            variable.AddMapping("green", "Green");
            variable.AddMapping("yellow", "Yellow");
            variable.AddMapping("blue", "Blue");
            // The digits map one to one, so key "7" is Number7. Their order here matches the order
            // of the Number entries in the supported list.
            variable.AddMapping("1", "Number1");
            variable.AddMapping("2", "Number2");
            variable.AddMapping("3", "Number3");
            variable.AddMapping("4", "Number4");
            variable.AddMapping("5", "Number5");
            variable.AddMapping("6", "Number6");
            variable.AddMapping("7", "Number7");
            variable.AddMapping("8", "Number8");
            variable.AddMapping("9", "Number9");
            variable.AddMapping("0", "Number0");
            // "dash" and "enter" are the two non-digit keys in this group, giving Hyphen and
            // NumberEnter. Both also appear at the end of the supported list.
            variable.AddMapping("dash", "Hyphen");
            variable.AddMapping("enter", "NumberEnter");
            return variable;
        }

        /// <summary>
        /// This list matches the command mappings above except that the three power commands are
        /// left out. A command added to one list needs adding to the other when it should appear in
        /// the interface.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // Entries are added in the same order as the command mappings, giving 38 names: the 41
            // mappings minus PowerOff, PowerOn and PowerToggle. Clients receive the names in this
            // order.
            var supportedMediaCommands = new List<string>();
            supportedMediaCommands.Add("Menu");
            supportedMediaCommands.Add("List");
            supportedMediaCommands.Add("Guide");
            supportedMediaCommands.Add("Info");
            supportedMediaCommands.Add("Exit");
            supportedMediaCommands.Add("DirectionUp");
            supportedMediaCommands.Add("DirectionLeft");
            supportedMediaCommands.Add("DirectionDown");
            supportedMediaCommands.Add("DirectionRight");
            supportedMediaCommands.Add("Select");
            supportedMediaCommands.Add("Back");
            supportedMediaCommands.Add("ChannelUp");
            supportedMediaCommands.Add("ChannelDown");
            supportedMediaCommands.Add("PrevChannel");
            supportedMediaCommands.Add("Rewind");
            supportedMediaCommands.Add("Play");
            supportedMediaCommands.Add("Pause");
            supportedMediaCommands.Add("FastForward");
            supportedMediaCommands.Add("SkipBackward");
            supportedMediaCommands.Add("SkipForward");
            supportedMediaCommands.Add("Stop");
            supportedMediaCommands.Add("Record");
            supportedMediaCommands.Add("Red");
            supportedMediaCommands.Add("Green");
            supportedMediaCommands.Add("Yellow");
            supportedMediaCommands.Add("Blue");
            supportedMediaCommands.Add("Number1");
            supportedMediaCommands.Add("Number2");
            supportedMediaCommands.Add("Number3");
            supportedMediaCommands.Add("Number4");
            supportedMediaCommands.Add("Number5");
            supportedMediaCommands.Add("Number6");
            supportedMediaCommands.Add("Number7");
            supportedMediaCommands.Add("Number8");
            supportedMediaCommands.Add("Number9");
            supportedMediaCommands.Add("Number0");
            supportedMediaCommands.Add("Hyphen");
            supportedMediaCommands.Add("NumberEnter");
            // The array is built the same way for every call, and the device argument is never
            // read, so every Id gets an identical list.
            return new AlveMex.Data.LocalVariable
            {
                DefaultArray = supportedMediaCommands.ToArray()
            };
        }

        /// <summary>
        /// Channel name, number and program title are bare DirectvVariables with no
        /// RemappedVariable wrapper, so no translation table applies to their values.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelNameVariable(Device device)
        {
            return new AlveMex.Data.DirectvVariable
            {
                Identifier = device.Id,
                Attribute = "channel_name"
            };
        }

        /// <summary>
        /// The channel number is read from its own "channel_number" attribute, separate from the
        /// name, and is not joined to it here.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelNumberVariable(Device device)
        {
            return new AlveMex.Data.DirectvVariable
            {
                Identifier = device.Id,
                Attribute = "channel_number"
            };
        }

        /// <summary>
        /// The program title is read from "program_title" with the same Identifier addressing as
        /// every other fixed attribute in this class.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelProgramTitleVariable(Device device)
        {
            return new AlveMex.Data.DirectvVariable
            {
                Identifier = device.Id,
                Attribute = "program_title"
            };
        }
    }
}
