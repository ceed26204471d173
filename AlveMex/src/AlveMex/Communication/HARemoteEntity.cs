using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class HARemoteEntity : HAEntity
{
    public HARemoteEntity(string command) : base(command)
    {
    }

    /// <summary>
    /// Only the "command" attribute is handled; any other attribute throws NotSupportedException.
    /// </summary>
    public override async Task SetVariableFromView(HomeAssistantVariable item, string command, CancellationToken cancellationToken)
    {
        switch (item.Attribute)
        {
            case "command":
                var parameters = new Dictionary<string, JToken>
                {
                    ["command"] = command
                };

                // The device key is sent only when a remote device is set; null or empty leaves it
                // out of the request.
                if (!string.IsNullOrEmpty(item.RemoteDevice))
                {
                    parameters.Add("device", item.RemoteDevice);
                }
                
                // Sends send_command with the command and, when present, the device, e.g.
                // {"command":"power","device":"tv"}.
                await this.CallService("send_command", parameters, cancellationToken);
                break;
            
            default:
                throw new NotSupportedException();
        }
    }
}
}
