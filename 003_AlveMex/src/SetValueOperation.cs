using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

internal sealed class SetValueOperation : ActionHandlerBase
{
	public SetValueOperation(string command) : base(command)
	{
	}

	public override async Task RunAsync(HomeAssistantVariableItem item, string value, CancellationToken token)
	{
		if (item.Attribute() == "state")
		{
			await CallServiceAsync("set_value", new Dictionary<string, JToken> { { "value", value } }, token);
			return;
		}
		throw new NotSupportedException();
	}
}
