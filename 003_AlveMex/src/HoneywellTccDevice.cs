using System;
using AlveMex.Data;

internal sealed class HoneywellTccDevice : VariableBase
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
		return (base.GetVariable() as AlveMex.Data.HoneywellTccVariable);
	}

	public HoneywellTccDevice(AlveMex.Data.HoneywellTccVariable variable) : base(variable)
	{
	}
}
