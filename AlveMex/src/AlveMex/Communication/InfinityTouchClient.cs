/*
 * Builds a client by passing the base a fixed sign-in address and its own variable generator.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class InfinityTouchClient : CarrierClient
    {
        public InfinityTouchClient(AlveMex.Data.CarrierClient data)
            : base(data, "https://sso.carrier.com", new InfinityTouchVariableGenerator())
        {

        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            // The base calls this to wrap a record; any other record type becomes null through
            // `as`.
            return new InfinityTouchVariable(data as AlveMex.Data.InfinityTouchVariable);
        }
    }
}
