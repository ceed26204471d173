/*
 * Passes the client, a fixed sign-on URL and an EvolutionConnexVariableFactory to the base
 * session, and wraps variables for it.
 */
using AlveMex.Data;

internal sealed class CarrierSessionFactory : CarrierSessionBase
{
    public CarrierSessionFactory(AlveMex.Data.CarrierClient client) : base(client, "https://sso.carrier.com", new EvolutionConnexVariableFactory())
    {
    }

    internal override VariableBase CreateVariable(BaseDeviceVariable variable)
    {
        // The `as` cast gives null for any other variable type, so the wrapper then receives null.
        return new EvolutionConnexVariableWrapper(variable as EvolutionConnexVariable);
    }
}
