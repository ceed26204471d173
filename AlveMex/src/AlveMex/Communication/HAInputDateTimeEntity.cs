using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class HAInputDateTimeEntity : HAEntity
{
	public HAInputDateTimeEntity(string entityId) : base(entityId) { }

	public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
	{
		if (variable.Attribute == "state")
		{
			// The state holds a date, a time or both, as the entity's has_date/has_time say.
			bool hasDate = (bool?)Attributes?["has_date"] ?? false;
			bool hasTime = (bool?)Attributes?["has_time"] ?? false;
			var key = hasDate && hasTime ? "datetime" : hasDate ? "date" : "time";
			await CallService("set_datetime", new Dictionary<string, JToken> { { key, value } }, cancellationToken);
			return;
		}
		throw new NotSupportedException();
	}
}
}
