using System;
using System.Threading.Tasks;
using System.Threading;

namespace AlveMex.Communication
{
internal sealed class HAScriptEntity : HAEntity
{
	public HAScriptEntity(string name) : base(name)
	{
	}

	public override async Task SetVariableFromView(HomeAssistantVariable item, string argument, CancellationToken cancellationToken)
	{
		switch (item.Attribute)
		{
			// Scenes can only be activated, so the argument is ignored.
			case "scene":
                await CallService("turn_on", cancellationToken);
				break;
            case "state":
                // The argument completes the service name, e.g. "on" gives "turn_on".
                await CallService("turn_" + argument, cancellationToken);
				break;
			
			default:
				throw new NotSupportedException();
		}
	}
}
}
