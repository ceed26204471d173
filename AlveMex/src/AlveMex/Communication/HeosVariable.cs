/*
 * Wraps HEOS variable data. Identifier names the player and Attribute the setting that HeosClient
 * forwards a view value to, and it always reports providing status.
 */
using System;

using AlveMex.Data;

namespace AlveMex.Communication
{
    class HeosVariable : BaseDeviceVariable
    {
        public String Identifier => this.Data.Identifier;
        public HeosAttribute Attribute => (HeosAttribute)this.Data.Attribute;
        new public AlveMex.Data.HeosVariable Data => base.Data as AlveMex.Data.HeosVariable;
        public HeosVariable(AlveMex.Data.HeosVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            return true;
        }
    }
}
