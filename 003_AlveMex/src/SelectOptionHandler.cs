using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

internal sealed class SelectOptionHandler : ActionHandlerBase
{
    public SelectOptionHandler(String json) : base(json)
    {
    }

    public override async Task SelectOptionAsync(HomeAssistantVariableItem item, String option,
        CancellationToken cancellationToken)
    {
        switch (item.Attribute())
        {
            case "state":
                // Sends the "select_option" request with the chosen value passed as the "option"
                // field.
                await SendRequestAsync("select_option",
                    new Dictionary<string, JToken>
                    {
                        {"option", option}
                    }, cancellationToken);
                break;
            default:
                // Every attribute other than the entity state is rejected here, so callers must
                // target "state".
                throw new NotSupportedException();
        }
    }
}
