using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
internal sealed class HACameraEntity : HAEntity
{
	public HACameraEntity(string entityId) : base(entityId) { }

	public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
	{
		// The state value is spliced into the service name, so "on" runs "turn_on" and "off" runs
		// "turn_off". Only the "state" attribute can be set; any other attribute throws.
		if (variable.Attribute == "state")
		{
			await CallService("turn_" + value, cancellationToken);
			return;
		}
		throw new NotSupportedException();
	}

	protected override bool TryGetCustomAttribute(string attribute, out object value)
	{
		if (attribute == "video_stream")
		{
			// The video stream is the entity_picture attribute made absolute against the hub's URL.
			value = GetAbsoluteUrl((string)Attributes?["entity_picture"]);
			return true;
		}
		value = null;
		return false;
	}
}
}
