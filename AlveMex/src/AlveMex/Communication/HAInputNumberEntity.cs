using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class HAInputNumberEntity : HAEntity
{
	public HAInputNumberEntity(string command) : base(command)
	{
	}

	public override async Task SetVariableFromView(HomeAssistantVariable item, string value, CancellationToken token)
	{
		if (item.Attribute == "state")
		{
			await CallService("set_value", new Dictionary<string, JToken> { { "value", value } }, token);
			return;
		}
		throw new NotSupportedException();
	}
}
}
