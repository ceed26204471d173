/*
 * Models an eWeLink environment sensor that caches readings from state JSON and pushes them into
 * bound variables. LoadState copies the humidity, temperature, dusty, light and noise values into
 * private string fields. UpdateVariables later writes those fields to each variable whose
 * Attribute matches the same key, so LoadState must run first for fresh values to reach the
 * variables. CreateDeviceObjects yields one device flagged for temperature and relative humidity
 * only.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using System;
using System.Collections.Generic;
using AlveMex.Data;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class EnvironmentSensor : EwelinkDevice
{
    /// <summary>
    /// Each field holds the last value seen for its key and keeps it when a later state lacks that
    /// key; all start null.
    /// </summary>
    private string temperature, humidity, dust, light, noise;
    public EnvironmentSensor(string deviceId, string deviceKey, EwelinkUiid uiid) : base(deviceId, deviceKey, uiid) { }
    internal override IEnumerable<Data.Device> CreateDeviceObjects()
    {
        var builder = new DeviceBuilder(CreateDeviceObjectId());
        builder.Name = Name;
        builder.IsTemperatureMeasurement = true;
        builder.IsRelativeHumidityMeasurement = true;
        yield return builder.Build();
    }
    internal override void LoadState(JObject jObject)
    {
        base.LoadState(jObject);
        // Humidity and temperature go through ToStandardizedString, while dusty, light and noise
        // use plain ToString.
        if (jObject.TryGetValue("humidity", out JToken token))
            humidity = token.ToStandardizedString();
        if (jObject.TryGetValue("temperature", out JToken jToken))
            this.temperature = jToken.ToStandardizedString();
        if (jObject.TryGetValue("dusty", out JToken dryToken))
            dust = dryToken?.ToString();
        if (jObject.TryGetValue("light", out JToken lightToken))
            this.light = lightToken?.ToString();
        if (jObject.TryGetValue("noise", out JToken noToken))
            this.noise = noToken?.ToString();
    }
    internal override void UpdateVariables()
    {
        base.UpdateVariables();
        // A binding whose Attribute matches none of the five keys is left unchanged.
        foreach (EwelinkVariable binding in Variables)
        {
            switch (binding.Attribute)
            {
                case "humidity":
                    binding.SetVariable(humidity);
                    break;
                case "temperature":
                    binding.SetVariable(temperature);
                    break;
                case "dusty":
                    binding.SetVariable(dust);
                    break;
                case "light":
                    binding.SetVariable(light);
                    break;
                case "noise":
                    binding.SetVariable(noise);
                    break;
            }
        }
    }
}
}
