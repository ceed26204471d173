/*
 * Wraps a Yamaha receiver variable as a read-only variable source, exposing the receiver variable
 * and its attribute.
 */
using AlveMex.Data;

internal sealed class ReceiverVariableSource : VariableBase
{
	public ReceiverVariableSource(YamahaReceiverVariable variable) : base(variable)
	{
	}

	internal AttributeInfo GetAttribute() => GetReceiverVariable().Attribute;

	public YamahaReceiverVariable GetReceiverVariable() => base.GetVariable() as YamahaReceiverVariable;

	public override bool IsWritable() => false;
}
