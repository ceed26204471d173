/*
 * Device variable for plugin sources that exposes its data's device ID and attribute, and always
 * reports that it provides status.
 */
using System;

namespace AlveMex.Communication
{
    class PluginVariable : BaseDeviceVariable
    {
        public new Data.PluginVariable Data => base.Data as Data.PluginVariable;

        public string Id => Data.DeviceID;

        public string Attribute => Data.Attribute;

        public PluginVariable(Data.PluginVariable data) : base(data)
        {

        }

        public override bool providesStatus()
        {
            return true;
        }
    }
}
