using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
/// <summary>
/// One value (Attribute) of the thermostat DeviceID names, on a Total Connect Comfort account.
/// </summary>
internal sealed class HoneywellTccDevice : BaseDeviceVariable
{
	public String DeviceId()
	{
		 // Throws NullReferenceException when the variable is not a HoneywellTccVariable.
		 return Variable().DeviceID;
	}

	public HoneywellTccAttribute Attribute()
	{
		 return Variable().Attribute;
	}

	public AlveMex.Data.HoneywellTccVariable Variable()
	{
		// Returns null rather than throwing if the wrapped variable is another type.
		return (base.Data as AlveMex.Data.HoneywellTccVariable);
	}

	public HoneywellTccDevice(AlveMex.Data.HoneywellTccVariable variable) : base(variable)
	{
	}
}
}
