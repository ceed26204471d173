/*
 * Holds a device's name, a free-form state string and a list of attributes, and refreshes those
 * attributes from a JSON payload. For each attribute, ApplyState reads from either the
 * desired_state or the last_reading object. It converts the raw token according to the attribute's
 * key and component, then writes it back through SetValue. Attributes must already be in the list
 * from GetAttributes, since ApplyState only updates them and never adds or removes any.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

class DeviceState
{
    private readonly DeviceType _entity;
    private readonly string _friendlyName;
    private readonly List<DeviceAttribute> _attributes;
    /// <summary>
    /// Null until UpdateStateValue is first called.
    /// </summary>
    private string _currentState;

    public DeviceState(DeviceType entity, string friendlyName)
    {
        _entity = entity;
        _friendlyName = friendlyName;
        _attributes = new List<DeviceAttribute>();
    }

    public DeviceType GetDevice()
    {
        return _entity;
    }

    public string GetName()
    {
        return _friendlyName;
    }

    public List<DeviceAttribute> GetAttributes()
    {
        // Returns the live list rather than a copy, so callers can fill it before ApplyState runs.
        return _attributes;
    }

    public string GetStateValue()
    {
        return _currentState;
    }

    private void SetCurrentState(string state)
    {
        _currentState = state;
    }

    public void UpdateStateValue(string temprature)
    {
        SetCurrentState(temprature);
    }

    private bool IsStateAttribute(string key)
    {
        // Keys listed here are read from desired_state; every other key is read from last_reading.
        switch (key)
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

    public virtual void ApplyState(JObject json)
    {
        JObject lastReadingObj = (JObject)json["last_reading"];
        JObject desiredStateObj = (JObject)json["desired_state"];

        bool isNumber;
        bool isBool;

        foreach (DeviceAttribute attribute in GetAttributes())
        {

            // Get the correct attributes if updated.
            JObject dataObj = IsStateAttribute(attribute.GetKey()) ? desiredStateObj : lastReadingObj;

            // A payload without the chosen object leaves that attribute's previous value
            // untouched.
            if (dataObj == null)
            {
                continue;
            }

            if (attribute.GetKey() == "color_hsb")
            {
                // Brightness is fixed at 1, so the hex color reflects only hue and saturation; a
                // missing hue or saturation skips the update.
                double? hue = (double?)dataObj["hue"];
                double? saturation = (double?)dataObj["saturation"];
                if (hue.HasValue && saturation.HasValue)
                {
                    string hex = ColorConversion.HsvToHex(hue.Value, saturation.Value, 1);
                    attribute.SetValue(hex);
                }

            }
            else if (attribute.GetComponent() == "thermostat" && attribute.GetKey() == "mode")
            {

                // If powered is missing or not a boolean, the mode is left unchanged; powered
                // false shows "off" whatever mode is stored.
                JToken isPoweredObj = dataObj["powered"];
                isBool = isPoweredObj?.Type == JTokenType.Boolean;

                if (isBool)
                {
                    bool isPoweredOn = (bool)isPoweredObj;
                    if (isPoweredOn)
                    {
                        attribute.SetValue((string)dataObj["mode"]);
                    }
                    else
                    {
                        attribute.SetValue("off");
                    }
                }

            }
            else if (DeviceType.IsTemperatureKey(attribute.GetKey()))
            {

                // Units always come from last_reading, even when the value came from
                // desired_state, and default to F when absent.
                string units = ((string)lastReadingObj?["units"])?.ToUpper();
                JToken tmpToken = dataObj[attribute.GetKey()];
                if (tmpToken == null)
                {
                    continue;
                }

                if (units == null)
                {
                    units = "F";
                }

                double doubleValue;
                // A value that fails to parse becomes 0 instead of skipping the attribute.
                double.TryParse(tmpToken.ToString(), out doubleValue);

                if (units == "C")
                {
                    // Round to nearest .5.
                    double d = Math.Round(doubleValue * 2, MidpointRounding.AwayFromZero) / 2;
                    // Example: 21.3 doubles to 42.6, rounds to 43 and halves to 21.5; 21.25 gives
                    // 42.5, which rounds away from zero to 43, also 21.5.
                    attribute.SetValue(d.ToString(), "C");
                }
                else
                {
                    // Any unit other than C, including the default F, treats the raw number as
                    // Celsius and converts it.
                    int temp = TemperatureConverter.CelsiusToFahrenheit(doubleValue);
                    attribute.SetValue(temp.ToString(), "F");
                }
            }
            else if (attribute.GetKey() == "battery")
            {

                JToken temp = dataObj[attribute.GetKey()];
                if (temp == null || temp.Type == JTokenType.Null)
                {
                    continue;
                }

                // The reading is a fraction scaled to a percentage and truncated: 0.875 becomes
                // 87.
                int battery = (int) (((double)temp) * 100);
                attribute.SetValue(battery.ToString());

            }
            else if (attribute.GetKey() == "humidity")
            {
                JToken humidityToken = dataObj[attribute.GetKey()];
                if (humidityToken == null)
                {
                    continue;
                }

                // An integer is taken as a percentage already, while a float is treated as a
                // fraction, so 0.45 becomes 45; other token types are ignored.
                isNumber = humidityToken.Type == JTokenType.Integer;
                if (isNumber)
                {
                    int humidity = (int)humidityToken;
                    attribute.SetValue(humidity.ToString());
                }
                else if (humidityToken.Type == JTokenType.Float)
                {
                    int humidity = (int)((double)humidityToken * 100);
                    attribute.SetValue(humidity.ToString());
                }

            }
            else
            {

                JToken tokenValue = dataObj[attribute.GetKey()];
                if (tokenValue == null)
                {
                    continue;
                }

                isBool = tokenValue.Type == JTokenType.Boolean;
                if (isBool)
                {
                    // Json.NET renders booleans as True or False, so lowering gives true or false.
                    attribute.SetValue(tokenValue.ToString().ToLower());
                }
                else
                {
                    attribute.SetValue(tokenValue.ToString());
                }

            }

        }

    }

}
