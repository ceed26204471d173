using AlveMex.Data;
using System;

/// <summary>
/// Wraps a cloud hub variable, copying capability, attribute and field at construction so later
/// changes to the source are not reflected here.
/// </summary>
internal sealed class SmartThingsAttribute : VariableBase
{
    private string capability;
    private string attribute;
    private string attributeField;
    private bool isTimestamp;

    public SmartThingsAttribute(SmartThingsVariable baseObject) : base(baseObject)
    {
        SetCapability(GetSourceVariable().Capability);
        SetAttribute(GetSourceVariable().Attribute);

        // The field value "timestamp" is turned into a flag and cleared on the source object as
        // well, so building a second wrapper from the same source yields no timestamp flag.
        if (baseObject.AttributeField == "timestamp")
        {
            SetTimestamp(true);
            SetAttributeField(null);
            baseObject.AttributeField = null;
        }
        else
        {
            SetTimestamp(false);
            SetAttributeField(GetSourceVariable().AttributeField);
        }
    }

    public string GetDeviceId()
    {
        return GetSourceVariable().DeviceID;
    }

    public string GetRoutine()
    {
        return GetSourceVariable().Routine;
    }

    public VariableCategory GetCategory()
    {
        return GetSourceVariable().Category;
    }

    public string GetCapability()
    {
        return capability;
    }

    public void SetCapability(string value)
    {
        capability = value;
    }

    public string GetAttribute()
    {
        return attribute;
    }

    public void SetAttribute(string value)
    {
        attribute = value;
    }

    public string GetAttributeField()
    {
        return attributeField;
    }

    public void SetAttributeField(string value)
    {
        attributeField = value;
    }

    public bool IsTimestamp()
    {
        return isTimestamp;
    }

    public void SetTimestamp(bool value)
    {
        isTimestamp = value;
    }

    public SmartThingsVariable GetSourceVariable()
    {
        return base.wecAoNa() as SmartThingsVariable;
    }

    /// <summary>
    /// Only scene variables with a non-empty attribute count as displayable.
    /// </summary>
    public override bool HasDisplayableAttribute()
    {
        if (GetCategory() == VariableCategory.Scene && !string.IsNullOrEmpty(GetAttribute()))
        {
            return true;
        }

        return false;
    }
}
