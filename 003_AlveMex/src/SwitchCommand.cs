using System;
using System.Threading.Tasks;
using System.Threading;

internal sealed class SwitchCommand : ActionHandlerBase
{
	public SwitchCommand(string name) : base(name)
	{
	}

	public override async Task ExecuteAsync(HomeAssistantVariableItem item, string argument, CancellationToken cancellationToken)
	{
		switch (item.Attribute())
		{
			// Scenes can only be activated, so the argument is ignored.
			case "scene":
                await InvokeServiceAsync("turn_on", cancellationToken);
				break;
            case "state":
                // The argument completes the service name, e.g. "on" gives "turn_on".
                await InvokeServiceAsync("turn_" + argument, cancellationToken);
				break;
			
			default:
				throw new NotSupportedException();
		}
	}
}
