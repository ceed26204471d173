/*
 * Wraps a stored variable record with its device attribute and device ID, which the gateway uses
 * to group variables into devices.
 */
using Newtonsoft.Json.Linq;
using System;
using Data = AlveMex.Data;

using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class MyQVariable : BaseDeviceVariable
    {
        public MyQDeviceAttribute Attribute
        {
            get { return (MyQDeviceAttribute)Data.Attribute; }
        }

        internal string DeviceID
        {
            get { return Data.DeviceID; }
        }

        public new Data.MyQVariable Data
        {
            get { return base.Data as Data.MyQVariable; }
        }

        public MyQVariable(Data.MyQVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            // Variables with the none attribute do not report status.
            if (Attribute == MyQDeviceAttribute.none)
            {
                return false;
            }

            return true;
        }
    }
}
