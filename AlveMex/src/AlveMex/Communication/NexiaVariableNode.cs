using System;

namespace AlveMex.Communication
{
/// <summary>
/// Variable node for a Nexia device attribute; all getters read the underlying data object.
/// </summary>
internal sealed class NexiaVariableNode : BaseDeviceVariable
{
  public NexiaVariableNode(AlveMex.Data.NexiaVariable variable) :
    base (variable)
  {
  }

  public string GetHouse()
  {
    return GetVariable().House;
  }

  public string GetCategory()
  {
    return GetVariable().Category;
  }

  public string GetDeviceType()
  {
    return GetVariable().Type;
  }

  public string GetIdentifier()
  {
    return GetVariable().Identifier;
  }

  public string GetAttribute()
  {
    return GetVariable().Attribute;
  }

  public AlveMex.Data.NexiaVariable GetVariable()
  {
    return Data as AlveMex.Data.NexiaVariable;
  }
}
}
