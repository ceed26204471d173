using System;

namespace AlveMex.Communication {
  ///<summary>
  ///Represents a variable within an IscpDevice
  ///</summary>
  internal class IscpVariable : BaseDeviceVariable {

    public String Attribute => Data.Attribute;

    /// <summary>
    /// Because of the as cast, this yields null when the base data is not a Data.IscpVariable.
    /// </summary>
    new public Data.IscpVariable Data => base.Data as Data.IscpVariable;

    public IscpVariable(Data.IscpVariable data) : base(data) { }

    public override bool providesStatus() => true;

  }
}
