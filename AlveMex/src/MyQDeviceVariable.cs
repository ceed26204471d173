/*
 * Views the base variable as a MyQVariable to expose its attribute and device id; HasValue is
 * false only when the attribute is MyQAttribute.None.
 */
using AlveMex.Data;

internal sealed class MyQDeviceVariable : VariableBase
{
    public MyQDeviceVariable(MyQVariable variable) : base(variable)
    {
    }

    public MyQAttribute GetAttribute()
    {
        return GetMyQVariable().Attribute;
    }

    internal string GetDeviceId()
    {
        return GetMyQVariable().DeviceID;
    }

    public MyQVariable GetMyQVariable()
    {
        return base.GetVariable() as MyQVariable;
    }

    public override bool HasValue()
    {
        if (GetAttribute() == MyQAttribute.None)
        {
            return false;
        }
        return true;
    }
}
