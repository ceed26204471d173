using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
/// <summary>
/// The door and window-shade variables write "open", "closed" or "stop" to the state; the level
/// variable writes the position (0 to 100) to current_position.
/// </summary>
internal sealed class HACoverEntity : HAEntity
{
	public HACoverEntity(string entityId) : base(entityId) { }

	public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
	{
		if (variable.Attribute == "state")
		{
			switch (value)
			{
				case "open":
					await CallService("open_cover", cancellationToken);
					return;
				case "closed":
					await CallService("close_cover", cancellationToken);
					return;
				case "stop":
				case "pause":
					await CallService("stop_cover", cancellationToken);
					return;
			}
		}
		else if (variable.Attribute == "current_position")
		{
			await CallService("set_cover_position", new Dictionary<string, JToken> { { "position", (int)Math.Round(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)) } }, cancellationToken);
			return;
		}
		throw new NotSupportedException();
	}
}
}
