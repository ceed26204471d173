using System.Collections.Generic;
using AlveMex.Data;
using Newtonsoft.Json.Linq;

internal sealed class EnvironmentSensor : UpnpEntity
{
    private string temperature, humidity, dust, light, noise;
    public EnvironmentSensor(string address, string dataType, DeviceContext parent) : base(address, dataType, parent) { }
    /// <summary>
    /// Returns null when the parent has no source.
    /// </summary>
    internal override IEnumerable<Device> Destination()
    {
        return Parent().Source()?.Devices;
    }
    /// <summary>
    /// Only keys present in the payload overwrite a stored value, so a partial update keeps the
    /// earlier readings. The JSON key "dusty" fills the dust field.
    /// </summary>
    internal override void ProcessJson(JObject jObject)
    {
        base.ProcessJson(jObject);
        if (jObject.TryGetValue("humidity", out JToken token))
            humidity = JsonPathHelper.GetString(token);
        if (jObject.TryGetValue("temperature", out JToken jToken))
            this.temperature = JsonPathHelper.GetString(jToken);
        if (jObject.TryGetValue("dusty", out JToken dryToken))
            dust = dryToken?.ToString();
        if (jObject.TryGetValue("light", out JToken lightToken))
            this.light = lightToken?.ToString();
        if (jObject.TryGetValue("noise", out JToken noToken))
            this.noise = noToken?.ToString();
    }
    /// <summary>
    /// Copies the stored readings onto bindings whose label matches a JSON key. Other labels are
    /// left untouched.
    /// </summary>
    internal override void Refresh()
    {
        base.Refresh();
        foreach (DeviceProperty2 binding in GetItems())
        {
            switch (binding.Label())
            {
                case "humidity":
                    binding.Value(humidity);
                    break;
                case "temperature":
                    binding.Value(temperature);
                    break;
                case "dusty":
                    binding.Value(dust);
                    break;
                case "light":
                    binding.Value(light);
                    break;
                case "noise":
                    binding.Value(noise);
                    break;
            }
        }
    }
}
