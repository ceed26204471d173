using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
internal sealed class HAGroupEntity : HAEntity
{
	public HAGroupEntity(string entityId) : base(entityId) { }

	public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
	{
		// The group domain has no services of its own: the hub-wide turn_on/turn_off switch every
		// member.
		if (variable.Attribute == "state")
		{
			await CallService("homeassistant", "turn_" + value, EntityId, null, cancellationToken);
			return;
		}
		throw new NotSupportedException();
	}
}
}
