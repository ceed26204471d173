/*
 * String constants naming extra climate attributes. Each constant's value matches its own name, so
 * the names can be used as attribute keys.
 */
namespace AlveMex.Communication
{
	// Additional attributes from the honeywell_tcc_intl integration
	internal class HoneywellTccIntlAttributes
	{
		public const string coolingSetpoint = "coolingSetpoint";
		public const string dhwState = "dhwState";
		public const string heatingSetpoint = "heatingSetpoint";
		public const string holdActivity = "holdActivity";
		public const string holdEndTime = "holdEndTime";
		public const string holdState = "holdState";
		public const string systemMode = "systemMode";
		public const string temperature = "temperature";
	}
}
