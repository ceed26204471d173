/*
 * Exposes the Id and Attribute of its data record, which DoorBird uses to match variables to
 * devices such as "camera:1" and to states such as "Stream" or "Switch".
 */
using AlveMex.Data;
using System;

namespace AlveMex.Communication
{
    internal class DoorbirdVariable : BaseDeviceVariable
    {
        public new Data.DoorbirdVariable Data => base.Data as Data.DoorbirdVariable;
        public string Attribute => this.Data.Attribute;
        public string Id => this.Data.Id;

        public DoorbirdVariable(Data.DoorbirdVariable data)
            : base(data)
        {
        }
    }
}
