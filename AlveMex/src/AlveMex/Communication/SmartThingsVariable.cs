using AlveMex.Data;
using System;

namespace AlveMex.Communication
{
/// <summary>
/// Wraps a cloud hub variable, copying capability, attribute and field at construction so later
/// changes to the source are not reflected here.
/// </summary>
internal sealed class SmartThingsVariable : BaseDeviceVariable
{
    private string capability;
    private string attribute;
    private string attributeField;
    private bool isTimestamp;

    public SmartThingsVariable(AlveMex.Data.SmartThingsVariable baseObject) : base(baseObject)
    {
        ActualCapability = GetSourceVariable().Capability;
        ActualAttribute = GetSourceVariable().Attribute;

        // The field value "timestamp" is turned into a flag and cleared on the source object as
        // well, so building a second wrapper from the same source yields no timestamp flag.
        if (baseObject.AttributeField == "timestamp")
        {
            SetTimestamp(true);
            ActualAttributeField = null;
            baseObject.AttributeField = null;
        }
        else
        {
            SetTimestamp(false);
            ActualAttributeField = GetSourceVariable().AttributeField;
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

    public SmartThingsCategory GetCategory()
    {
        return GetSourceVariable().Category;
    }

    public string ActualCapability
    {
        get { return capability; }
        set { capability = value; }
    }

    public string ActualAttribute
    {
        get { return attribute; }
        set { attribute = value; }
    }

    public string ActualAttributeField
    {
        get { return attributeField; }
        set { attributeField = value; }
    }

    public bool IsTimestamp
    {
        get { return isTimestamp; }
    }

    public void SetTimestamp(bool value)
    {
        isTimestamp = value;
    }

    public AlveMex.Data.SmartThingsVariable GetSourceVariable()
    {
        return base.Data as AlveMex.Data.SmartThingsVariable;
    }

    /// <summary>
    /// Only scene variables with a non-empty attribute count as displayable.
    /// </summary>
    public bool HasDisplayableAttribute()
    {
        if (GetCategory() == SmartThingsCategory.routine && !string.IsNullOrEmpty(ActualAttribute))
        {
            return true;
        }

        return false;
    }
}
}
