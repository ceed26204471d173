using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class HAInputTextEntity : HAEntity
{
	public HAInputTextEntity(string entityId) : base(entityId) { }

	public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
	{
		if (variable.Attribute == "state")
		{
			await CallService("set_value", new Dictionary<string, JToken> { { "value", value } }, cancellationToken);
			return;
		}
		throw new NotSupportedException();
	}
}
}
