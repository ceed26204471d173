namespace AlveMex.Communication
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// The state value is appended to "turn_", so the view must send "on" or "off", giving turn_on
	/// or turn_off.
	/// </summary>
	internal class HASwitchEntity : HAEntity
	{
		public HASwitchEntity(String entityId) : base(entityId) { }

		public override async Task SetVariableFromView(HomeAssistantVariable variable, String value, CancellationToken cancellationToken)
		{
			if (variable.Attribute == "state")
			{
				await CallService("turn_" + value, cancellationToken);
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		// HA doesn't respond to "switch" service calls with the new state, unlike "input_boolean".
		protected override Boolean ShouldUpdateVariableDuringSet(String attribute) => true;
	}
}
