using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class HAFanEntity : HAEntity
{
	public HAFanEntity(string entityId) : base(entityId) { }

	public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
	{
		switch (variable.Attribute)
		{
			case "state":
				await CallService("turn_" + value, cancellationToken);
				return;
			case "percentage":
				await CallService("set_percentage", new Dictionary<string, JToken> { { "percentage", (int)Math.Round(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)) } }, cancellationToken);
				return;
			case "speed":
				await CallService("set_speed", new Dictionary<string, JToken> { { "speed", value } }, cancellationToken);
				return;
		}
		throw new NotSupportedException();
	}
}
}
