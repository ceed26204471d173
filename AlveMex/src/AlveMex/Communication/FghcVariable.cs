/*
 * Wraps stored Fghc variable data, reading the category, identifier and attribute live from the
 * typed Data, and adds two settable flags. Variables in the scene category report no status; every
 * other category does.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class FghcVariable : BaseDeviceVariable
    {
        public FghcCategory Category { get { return Data.Category; } }
        public string Identifier { get { return Data.Identifier; } }
        public string Attribute { get { return Data.Attribute; } }
        public bool Convert99to100 { get; set; }
        public bool IsCapability { get; set; }

        public new Data.FghcVariable Data { get { return base.Data as Data.FghcVariable; } }

        public FghcVariable(Data.FghcVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            if (Category == FghcCategory.scene)
            {
                return false;
            }
            return true;
        }
    }
}
