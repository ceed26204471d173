/*
 * Exposes the parent, category, identifier and attribute of a wrapped CarrierVariable, each read
 * through GetVariable on every call.
 */
using AlveMex.Data;

internal abstract class CarrierVariableAccessor : VariableBase
{
	public CarrierVariableAccessor(CarrierVariable variable)
		: base(variable)
	{
	}

	public string GetParent()
	{
		return GetVariable().Parent;
	}

	public VariableCategory2 GetCategory()
	{
		return GetVariable().Category;
	}

	public string GetIdentifier()
	{
		return GetVariable().Identifier;
	}

	public string GetAttribute()
	{
		return GetVariable().Attribute;
	}

	public CarrierVariable GetVariable()
	{
		// The as cast yields null when the stored object is not a CarrierVariable.
		return GetActualObject() as CarrierVariable;
	}
}
