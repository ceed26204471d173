/*
 * Turns view writes to a lock's "state" into Home Assistant lock services: "open" calls open,
 * "locked" calls lock, and "unlocked" calls unlock. Any other attribute or value throws
 * NotSupportedException.
 */
namespace AlveMex.Communication
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	internal class HALockEntity : HAEntity
	{
		public HALockEntity(String entityId)
			: base(entityId) { }

		// We only enabled Open, Lock and Unlock in AlveMex
		public override async Task SetVariableFromView(HomeAssistantVariable variable, String value, CancellationToken cancellationToken)
		{
			if (variable.Attribute != "state")
			{
				throw new NotSupportedException();
			}
			switch (value)
			{
				case "open":
				{
					await CallService("open", cancellationToken);
					break;
				}
				case "locked":
				{
					await CallService("lock", cancellationToken);
					break;
				}
				case "unlocked":
				{
					await CallService("unlock", cancellationToken);
					break;
				}
				default:
				{
					throw new NotSupportedException();
				}
			}
		}
	}
}
