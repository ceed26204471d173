using System;
using AlveMex.Objects;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    internal class NetatmoVariable : BaseDeviceVariable
    {
        /// <summary>
        /// These read through Data, so they throw if the base data is not a
        /// AlveMex.Data.NetatmoVariable.
        /// </summary>
        internal string DeviceID => this.Data.DeviceID;
        internal string ModuleID => this.Data.ModuleID;
        internal string Attribute => this.Data.Attribute;

        /// <summary>
        /// Hides the base Data with the typed form; the cast yields null for any other data type.
        /// </summary>
        public new global::AlveMex.Data.NetatmoVariable Data => base.Data as global::AlveMex.Data.NetatmoVariable;

        public NetatmoVariable(global::AlveMex.Data.NetatmoVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            return true;
        }
    }
}
