/*
 * Wraps a stored variable definition and exposes its attribute, category and identifier as the
 * enum and string values the bridge uses to route polling and writes.
 */
using System;

using AlveMex.Data;

namespace AlveMex.Communication
{
    class HueVariable : BaseDeviceVariable
    {
        internal HueAttribute Attribute
        {
            get { return (HueAttribute)Data.Attribute; }
        }
        internal HueCategory Category
        {
            get { return (HueCategory)Data.Category; }
        }
        internal string Identifier
        {
            get { return Data.Identifier; }
        }

        public Data.HueVariable Data
        {
            get { return base.Data as Data.HueVariable; }
        }

        public HueVariable(Data.HueVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            // Scene-category variables belong to no light or group, so polling never updates them
            // and they report no status; every other category does.
            if (Category == HueCategory.scene)
            {
                return false;
            }
            return true;
        }
    }
}
