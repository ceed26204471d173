/*
 * Defines a webOS TV exception, a variable type that addresses a TV value by device identifier and
 * attribute name, and a generator that builds such variables for a device's standard features.
 * Each generator override returns a new variable whose Identifier is the device's Id and whose
 * Attribute names the TV value, such as Volume or InputSource. The supported media commands are
 * instead a fixed local list, and switch and mute are wrapped in remapped variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace AlveMex.Communication
{
    /// <summary>
    /// An exception that carries only a message and adds no members of its own.
    /// </summary>
    class WebOSTVException : Exception
    {
        public WebOSTVException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A device variable whose Attribute and Identifier are read from its webOS data. Reading
    /// either one fails if the base data is not that type, because Data is then null.
    /// </summary>
    class WebOSTVVariable : BaseDeviceVariable
    {
        public WebOSTVVariable(Data.WebOSTVVariable data)
            : base(data)
        {
        }

        public string Attribute => Data.Attribute;
        public string Identifier => Data.Identifier;
        public new Data.WebOSTVVariable Data => base.Data as Data.WebOSTVVariable;

        /// <summary>
        /// Every attribute reports status except MediaCommand.
        /// </summary>
        public override bool providesStatus()
        {
            return Attribute != "MediaCommand";
        }
    }

    internal class WebOSTVVariableGenerator : BaseVariableGenerator
    {

        /// <summary>
        /// The media command variable shares the device Id. It is the one attribute that
        /// providesStatus excludes.
        /// </summary>
        protected override Data.BaseDeviceVariable CreateMediaCommandVariable(Data.Device device)
        {
            return new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "MediaCommand" };
        }

        /// <summary>
        /// Returns a local variable whose default array lists these command names in this order.
        /// The list does not depend on the device, so every webOS TV advertises the same 41
        /// commands.
        /// </summary>
        protected override Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Data.Device device)
        {
            List<string> supportedCommands = new List<string>();
            supportedCommands.Add("PowerOn");
            supportedCommands.Add("PowerOff");
            supportedCommands.Add("PowerToggle");
            supportedCommands.Add("Menu");
            supportedCommands.Add("Info");
            supportedCommands.Add("Home");
            supportedCommands.Add("Guide");
            supportedCommands.Add("List");
            supportedCommands.Add("VolumeUp");
            supportedCommands.Add("VolumeDown");
            supportedCommands.Add("Mute");
            supportedCommands.Add("DirectionUp");
            supportedCommands.Add("DirectionDown");
            supportedCommands.Add("DirectionLeft");
            supportedCommands.Add("DirectionRight");
            supportedCommands.Add("Exit");
            supportedCommands.Add("Back");
            supportedCommands.Add("Select");
            supportedCommands.Add("NumberEnter");
            supportedCommands.Add("ChannelUp");
            supportedCommands.Add("ChannelDown");
            supportedCommands.Add("Play");
            supportedCommands.Add("Pause");
            supportedCommands.Add("Stop");
            supportedCommands.Add("FastForward");
            supportedCommands.Add("Rewind");
            supportedCommands.Add("Red");
            supportedCommands.Add("Green");
            supportedCommands.Add("Yellow");
            supportedCommands.Add("Blue");
            supportedCommands.Add("Number0");
            supportedCommands.Add("Number1");
            supportedCommands.Add("Number2");
            supportedCommands.Add("Number3");
            supportedCommands.Add("Number4");
            supportedCommands.Add("Number5");
            supportedCommands.Add("Number6");
            supportedCommands.Add("Number7");
            supportedCommands.Add("Number8");
            supportedCommands.Add("Number9");
            supportedCommands.Add("Hyphen");

            return new Data.LocalVariable() { DefaultArray = supportedCommands.ToArray() };
        }

        /// <summary>
        /// Channel name and channel number are separate attributes, TvChannel.Name and
        /// TvChannel.Number, under the same device Id.
        /// </summary>
        protected override Data.BaseDeviceVariable CreateTvChannelNameVariable(Data.Device device)
        {
            return new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "TvChannel.Name" };
        }
        protected override Data.BaseDeviceVariable CreateTvChannelNumberVariable(Data.Device device)
        {
            return new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "TvChannel.Number" };
        }
        protected override Data.BaseDeviceVariable CreateInputSourceVariable(Data.Device device)
        {
            return new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "InputSource" };
        }

        protected override Data.BaseDeviceVariable CreateSupportedInputSourcesVariable(Data.Device device)
        {
            return new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "SupportedInputSources" };
        }

        /// <summary>
        /// Both mappings pair a value with the same text, so Off and On pass through unchanged, and
        /// the remapped variable declares exactly these two values.
        /// </summary>
        protected override Data.RemappedVariable CreateSwitchVariable(Data.Device device)
        {
            var switchVar = new Data.RemappedVariable(new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "Switch" });
            switchVar.AddMapping("Off", "Off");
            switchVar.AddMapping("On", "On");
            return switchVar;
        }

        protected override Data.BaseDeviceVariable CreateVolumeVariable(Data.Device device)
        {
            return new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "Volume" };
        }

        /// <summary>
        /// As with Switch, Muted and Unmuted map to themselves, and only these two values are
        /// declared.
        /// </summary>
        protected override Data.RemappedVariable CreateMuteVariable(Data.Device device)
        {
            var muteVar = new Data.RemappedVariable(new Data.WebOSTVVariable() { Identifier = device.Id, Attribute = "Mute" });
            muteVar.AddMapping("Muted", "Muted");
            muteVar.AddMapping("Unmuted", "Unmuted");
            return muteVar;
        }
    }

}
