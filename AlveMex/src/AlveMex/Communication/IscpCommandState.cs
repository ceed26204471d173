using System;

namespace AlveMex.Communication {
  ///<summary>
  ///Stores a ISCP command and it's state, i.e. and timestamp of it's last update
  ///</summary>
  internal class IscpCommandState {
    public DateTime Timestamp { get;private set; }
    public String Value { get;private set; }

    public void SetValue(String value) {
      // Timestamp uses local time and is refreshed on every call, even when the value is
      // unchanged.
      Timestamp = DateTime.Now;
      Value = value;
    }
  }

}
