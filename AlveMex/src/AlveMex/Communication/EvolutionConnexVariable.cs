/*
 * Adds only a Data accessor narrowed to its own record type; all other members are inherited
 * unchanged.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class EvolutionConnexVariable : CarrierVariable
    {
        public new AlveMex.Data.EvolutionConnexVariable Data => base.Data as AlveMex.Data.EvolutionConnexVariable;

        public EvolutionConnexVariable(AlveMex.Data.EvolutionConnexVariable data)
            : base(data)
        {

        }
    }
}
