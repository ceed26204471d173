/*
 * Represents one device on a Wink hub and maps the hub's JSON for it onto the device's
 * WinkVariable list. LoadJson walks every variable. For settable attributes such as power,
 * brightness, colour and thermostat modes it reads desired_state; for everything else it reads
 * last_reading. It then converts the token by attribute: HSB colour to hex, thermostat mode
 * combined with power state, temperatures by unit, battery and fractional humidity to percentages,
 * and booleans to lowercase text. Variables must be in the list before LoadJson runs. A variable
 * whose value is absent from the JSON keeps its previous value.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AlveMex.Communication
{
    class WinkDevice
    {
        public WinkHub Client { get; }

        public string Id { get; }

        public List<WinkVariable> Variables { get; }

        public string PubnubChannel { get; private set; }

        public WinkDevice(WinkHub client, string deviceId)
        {
            Client = client;
            Id = deviceId;
            Variables = new List<WinkVariable>();
        }

        public void SetPubnubChannel(string channel)
        {
            PubnubChannel = channel;
        }

        /// <summary>
        /// Attributes listed here take their value from desired_state; every other attribute reads
        /// last_reading.
        /// </summary>
        private bool UseDesiredStateAsStatus(string attribute)
        {
            switch (attribute)
            {
                case "powered":
                case "brightness":
                case "color_temperature":
                case "color_hsb":
                case "mode":
                case "fan_mode":
                case "max_set_point":
                case "min_set_point":
                    return true;
            }
            return false;
        }

        public virtual void LoadJson(JObject json)
        {
            // These casts yield null when the key is absent; a key holding a non-object value
            // throws InvalidCastException.
            var status = (JObject) json["last_reading"];
            var desiredState = (JObject) json["desired_state"];

            foreach(var variable in Variables)
            {
                var jObject = UseDesiredStateAsStatus(variable.Attribute) ? desiredState : status;

                // Skips a variable whose source object is missing, leaving its value untouched.
                if(jObject == null)
                {
                    continue;
                }

                if (variable.Attribute == "color_hsb")
                {
                    // The nullable casts give null for a missing key, so a colour is set only when
                    // both hue and saturation are present. The third argument to HsvToHex is fixed
                    // at 1 rather than read from JSON.
                    var hue = (double?)jObject["hue"];
                    var saturation = (double?)jObject["saturation"];

                    if (hue.HasValue && saturation.HasValue)
                    {
                        string hex = ColorConverter.HsvToHex(hue.Value, saturation.Value, 1);
                        variable.SetVariable(hex);
                    }
                    continue;
                }

                // Reports "off" when powered is false and otherwise the mode string. If powered is
                // absent or not a boolean, the variable is left as is. Both values come from
                // desired_state, because mode is one of its attributes.
                if (variable.DeviceType == "thermostat" && variable.Attribute == "mode")
                {
                    var isOn = jObject["powered"];

                    if (isOn != null && isOn.Type == JTokenType.Boolean)
                    {
                        if ((bool)isOn == true)
                        {
                            variable.SetVariable((string)jObject["mode"]);
                        }
                        else
                        {
                            variable.SetVariable("off");
                        }
                    }
                    continue;
                }

                if (WinkHub.IsTemperature(variable.Attribute))
                {
                    // Units always come from last_reading, even when the value comes from
                    // desired_state, as for max_set_point. They are uppercased, and a missing unit
                    // defaults to F.
                    string units = ((string)status?["units"])?.ToUpper();
                    var token = jObject[variable.Attribute];
                    if (token != null)
                    {
                        if (units == null)
                        {
                            units = "F";
                        }

                        double doubleValue;
                        // A token that does not parse leaves doubleValue at 0.
                        double.TryParse(token.ToString(), out doubleValue);
                        if (units == "C")
                        {
                            // Example: 21.3 doubles to 42.6, rounds to 43 and gives 21.5. A value
                            // of 21.25 doubles to 42.5, rounds away from zero to 43 and also gives
                            // 21.5.
                            double rounded = Math.Round(doubleValue * 2, MidpointRounding.AwayFromZero) / 2.0; // round to nearest 0.5
                            variable.SetVariable(rounded.ToString(), "C");
                        }
                        else
                        {
                            // Any unit other than C is reported as F after conversion by
                            // ToFahrenheit.
                            variable.SetVariable(TemperatureConverter.ToFahrenheit(doubleValue).ToString(), "F");
                        }
                    }
                    continue;
                }

                if (variable.Attribute == "battery")
                {
                    var token = jObject[variable.Attribute];
                    if (token != null && token.Type != JTokenType.Null)
                    {
                        // Battery is scaled from a fraction and truncated to a whole percent, so
                        // 0.876 becomes 87.
                        variable.SetVariable(((int)(((double)token) * 100)).ToString());
                    }
                    continue;
                }

                if (variable.Attribute == "humidity")
                {
                    var token = jObject[variable.Attribute];
                    if (token != null)
                    {
                        // An integer is taken as already a percentage and a float as a fraction:
                        // 45 stays 45, and 0.45 becomes 45. Other token types leave the variable
                        // unchanged.
                        if (token.Type == JTokenType.Integer)
                        {
                            variable.SetVariable(((int)token).ToString());
                        }
                        else if (token.Type == JTokenType.Float)
                        {
                            variable.SetVariable(((int)(((double)token) * 100)).ToString());
                        }
                    }
                    continue;
                }

                {
                    // Every other attribute is copied as text. Booleans are lowercased because
                    // JToken renders them as True or False.
                    var token = jObject[variable.Attribute];
                    if (token != null)
                    {
                        if (token.Type == JTokenType.Boolean)
                        {
                            variable.SetVariable(token.ToString().ToLower());
                        }
                        else
                        {
                            variable.SetVariable(token.ToString());
                        }
                    }
                    continue;
                }
            }
        }
    }
}
