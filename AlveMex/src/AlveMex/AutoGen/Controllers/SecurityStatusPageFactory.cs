namespace AlveMex.AutoGen.Controllers
{
    /// <summary>
    /// Details page of a security system: the supported states as a one-column list whose
    /// selection is two-way with SecuritySystemStatus.
    /// </summary>
    internal sealed class SecurityStatusPageFactory : ThermostatModePageFactory
    {
        public SecurityStatusPageFactory() : base("SecuritySystemStatus", "SupportedSecuritySystemStates")
        {
        }
    }
}
