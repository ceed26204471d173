/*
 * Wraps an IscpVariable as a single-valued VariableBase item, exposing the variable and its
 * Attribute.
 */
using System;
using AlveMex.Data;

internal sealed class IscpVariableItem : VariableBase
{
	public IscpVariableItem (IscpVariable variable) : base(variable)
	{
	}

	public string AttributeName () => Variable ().Attribute;

	public IscpVariable Variable () => (IscpVariable)EditObject ();

	public override bool IsSingleValued () => true;
}
