/*
 * Wraps a stored UPnP variable record so the root device can route it by the Id of an embedded
 * device and by the attribute it controls.
 */
using AlveMex.Data;
using System;

namespace AlveMex.Communication
{
    internal class UpnpDeviceVariable : BaseDeviceVariable
    {
        public string Id
        {
            get { return Data.Id; }
        }

        public UpnpDeviceAttribute Attribute
        {
            get { return (UpnpDeviceAttribute)Data.Attribute; }
        }

        public new Data.UpnpDeviceVariable Data
        {
            get { return base.Data as Data.UpnpDeviceVariable; }
        }

        public UpnpDeviceVariable(Data.UpnpDeviceVariable data)
            : base(data)
        {
        }
    }
}
