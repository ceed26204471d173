/*
 * Builds a client by passing the base a fixed sign-in address and its own variable generator.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class EvolutionConnexClient : CarrierClient
    {
        public EvolutionConnexClient(AlveMex.Data.CarrierClient data)
            : base(data, "https://sso.carrier.com", new EvolutionConnexVariableGenerator())
        {

        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            // The base calls this to wrap a record; a record of another type becomes null through
            // `as`.
            return new EvolutionConnexVariable(data as AlveMex.Data.EvolutionConnexVariable);
        }
    }
}
