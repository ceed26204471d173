using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class HAInputSelectEntity : HAEntity
{
    public HAInputSelectEntity(String json) : base(json)
    {
    }

    public override async Task SetVariableFromView(HomeAssistantVariable item, String option,
        CancellationToken cancellationToken)
    {
        switch (item.Attribute)
        {
            case "state":
                // Sends the "select_option" request with the chosen value passed as the "option"
                // field.
                await CallService("select_option",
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
}
