/*
 * Wraps stored GC variable data, reading connector type, address and IR code live from the typed
 * Data. IR connectors report no status, matching GCDevice, which neither polls nor updates them;
 * relay and sensor connectors do.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class GCVariable : BaseDeviceVariable
    {
        public GCConnectorType ConnectorType { get { return Data.ConnectorType; } }
        public string ConnectorAddress { get { return Data.ConnectorAddress; } }
        public string IRCode { get { return Data.IRCode; } }

        public new Data.GCVariable Data { get { return base.Data as Data.GCVariable; } }

        public GCVariable(Data.GCVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            if (ConnectorType == GCConnectorType.IR)
            {
                return false;
            }
            return true;
        }
    }
}
