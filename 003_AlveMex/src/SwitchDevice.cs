using Newtonsoft.Json.Linq;
using System;

/// <summary>
/// Holds the last known "switch" value so Refresh can push it onto the matching property after a
/// report or a command reply.
/// </summary>
internal sealed class SwitchDevice : UpnpEntity
{
    // Fields
    private string switchState;

    // Constructors
    public SwitchDevice(string id, string address, DeviceContext context)
        : base(id, address, context)
    {
    }

    // Methods
    public override bool IsSupported()
    {
        return true;
    }

    internal override JObject BuildJson(string id, int index, string status, string val)
    {
        // Only the "switch" status can be sent; any other status throws rather than building an
        // empty message.
        if (status == "switch")
        {
            JObject message = new JObject
            {
                ["switch"] = val
            };
            return message;
        }
        throw new NotSupportedException();
    }

    internal override void ProcessJson(JObject data)
    {
        base.ProcessJson(data);
        JToken obj;
        // A report without a "switch" key leaves the cached state unchanged.
        if (data.TryGetValue("switch", out obj))
        {
            this.switchState = (string)obj;
        }
    }

    internal override void HandleCommandResponse(string id, int index, string status, string val)
    {
        base.HandleCommandResponse(id, index, status, val);
        if (status == "switch")
        {
            // Cache the value the command sent so the next Refresh shows it.
            this.switchState = val;
        }
    }

    internal override void Refresh()
    {
        base.Refresh();
        foreach (DeviceProperty2 property in GetItems())
        {
            if (property.GetName() == "switch")
            {
                property.SetValue(this.switchState);
            }
        }
    }
}
