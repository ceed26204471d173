/*
 * Wraps a Data.RussoundVariable as a device variable, exposing its category, identifier and
 * attribute, and reports whether the variable yields status.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class RussoundVariable : BaseDeviceVariable
    {
        public RussoundCategory Category { get { return Data.Category; } }
        public string Identifier { get { return Data.Identifier; } }
        public string Attribute { get { return Data.Attribute; } }
        public new Data.RussoundVariable Data { get { return base.Data as Data.RussoundVariable; } }
        public RussoundVariable(Data.RussoundVariable data) : base(data) { }

        public override bool providesStatus()
        {
            // Status comes only from a non-empty attribute other than "event"; a null, empty or
            // "event" attribute gives false.
            if (!string.IsNullOrEmpty(Attribute) && Attribute != "event")
                return true;
            return false;
        }
    }
}
