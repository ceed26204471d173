/*
 * Wraps a DoorbirdVariable and exposes its attribute and id, each fetched by downcasting the base
 * object on every call.
 */
using AlveMex.Data;

internal sealed class DoorbirdVariableAccessor : VariableBase
{
	public DoorbirdVariableAccessor(DoorbirdVariable variable)
		: base(variable)
	{
	}

	public DoorbirdVariable GetVariable()
	{
		return GetActualObject() as DoorbirdVariable;
	}

	public string GetAttribute()
	{
		return GetVariable().Attribute;
	}

	public string GetId()
	{
		return GetVariable().Id;
	}
}
