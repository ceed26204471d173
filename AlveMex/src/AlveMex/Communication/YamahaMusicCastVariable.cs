/*
 * Adapts a Data.YamahaMusicCastVariable into a device variable: Data and Attribute read through a
 * typed cast of the base data, and status is always reported as provided.
 */
using System;

using AlveMex.Data;

namespace AlveMex.Communication
{
    class YamahaMusicCastVariable : BaseDeviceVariable
    {
        internal YamahaMusicCastAttribute Attribute => Data.Attribute;

        public new Data.YamahaMusicCastVariable Data => base.Data as Data.YamahaMusicCastVariable;

        public YamahaMusicCastVariable(Data.YamahaMusicCastVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            return true;
        }
    }
}
