/*
 * Adds only a Data accessor narrowed to its own record type; other members are inherited.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class InfinityTouchVariable : CarrierVariable
    {
        public new AlveMex.Data.InfinityTouchVariable Data => base.Data as AlveMex.Data.InfinityTouchVariable;

        public InfinityTouchVariable(AlveMex.Data.InfinityTouchVariable data)
            : base(data)
        {

        }
    }
}
