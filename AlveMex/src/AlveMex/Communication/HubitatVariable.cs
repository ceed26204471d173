using System;

namespace AlveMex.Communication
{

/// <summary>
/// Variable node for a Hubitat device attribute; all getters read the underlying data object.
/// </summary>
internal sealed class HubitatVariable : BaseDeviceVariable
{
  public HubitatVariable(AlveMex.Data.HubitatVariable variable) :
    base (variable)
  {
  }

  public string GetDeviceId()
  {
    return GetVariable().DeviceId;
  }

  public string GetCapability()
  {
    return GetVariable().Capability;
  }

  public string GetAttribute()
  {
    return GetVariable().Attribute;
  }

  public bool GetIsTimestamp()
  {
    return GetVariable().IsTimestamp;
  }

  public AlveMex.Data.HubitatVariable GetVariable()
  {
    return Data as AlveMex.Data.HubitatVariable;
  }

  /// <summary>
  /// Valid only when an attribute name is set.
  /// </summary>
  public bool IsValid()
  {
    if (!string.IsNullOrEmpty(GetAttribute()))
      return true;

    return false;
  }
}
}
