/*
 * Exposes a device's fixed properties and its live attribute values to JavaScript through a
 * string-keyed indexer. Reads and writes take different paths: a read looks the value up through
 * DeviceService.Current by the name "Name.attribute", while a write goes to the PluginVariable
 * array supplied by InitializeVariables, matched by Id and attribute. Writes convert the incoming
 * script value by its runtime type before storing it, with a special case that turns a
 * Hue/Saturation color object into a hex string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using Jint.Native.Object;

using System.Reflection;

namespace AlveMex.Communication
{
    // Represents the (exposed) device in JavaScript
    internal class JSDevice
    {
        PluginVariable[] _variables;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string Id { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string Name { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string Icon { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string DeviceType { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string DisplayName { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string TileTemplate { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string DetailsTemplate { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string[] Capabilities { get; set; }
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string[] Attributes { get; set; }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public object this[string attribute]
        {
            // Reading an attribute that has no variable gives null rather than throwing.
            get { return GetVariableValue(attribute); }
            set { SetVariableValue(attribute, value); }
        }

        // Device

        private object GetVariableValue(string attribute)
        {
            // Lookup is keyed by device Name, not Id, so a device whose Name is "Lamp" reads its
            // "Power" attribute from "Lamp.Power".
            var variable = DeviceService.Current.GetVariable($"{Name}.{attribute}");
            if (variable != null)
                return variable.GetTypedValue(true);
            return null;
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public bool HasSubscribers()
        {
            // Walks the array set by InitializeVariables, so that call must come first; true as
            // soon as any variable has a subscriber.
            foreach (var variable in _variables)
            {
                if (variable.HasSubscribers)
                    return true;
            }
            return false;
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public bool HasSubscribers(string attribute)
        {
            foreach (var variable in _variables)
            {
                // Same as the overload above but limited to one attribute name, compared
                // case-sensitively.
                if (variable.Attribute == attribute && variable.HasSubscribers)
                    return true;
            }
            return false;
        }

        private void SetVariableValue(string attribute, object value)
        {
            // Before InitializeVariables a write is silently dropped.
            if (_variables != null)
            {
                // Note: right now expects only 1 result
                foreach (var variable in _variables.Where(x => x.Id == Id && x.Attribute == attribute))
                {
                    // convert color to hex
                    var color = value as IDictionary<string, object>;
                    if (attribute == "Color" && color != null)
                    {
                        try
                        {
                            // Hue and Saturation are read on a 0–100 scale and rounded to int,
                            // e.g. Hue 50, Saturation 100 becomes HsvToHex(0.5, 1.0, 1.0);
                            // brightness is always fixed at 1.
                            var hue = Convert.ToInt32(color["Hue"]);
                            var saturation = Convert.ToInt32(color["Saturation"]);
                            var hex = ColorConverter.HsvToHex(hue / 100d, saturation / 100d, 1d);
                            variable.SetVariable(hex);
                            continue;
                        }
                        catch
                        {
                            // A missing key or a non-numeric value lands here and stores the
                            // literal "Unknown" instead of failing the script.
                            variable.SetVariable("Unknown");
                            continue;
                        }
                    }

                    // Type checks run in order, string first; anything unmatched, such as a bool
                    // or an object, is stored as its ToString text, and null stays null.
                    var str = value as string;
                    if (str != null)
                        variable.SetVariableString(str);

                    else if (value is double)
                        variable.SetVariable((double)value);

                    else if (value is Array)
                        variable.SetVariable((Array)value);

                    else if (value is DateTime)
                        variable.SetVariable((DateTime)value);

                    else if (value is int)
                        variable.SetVariable((int)value);

                    else
                        variable.SetVariable(value == null ? null : value.ToString());
                }
            }
        }

        internal void InitializeVariables(PluginVariable[] variables)
        {
            _variables = variables;
        }
    }
}
