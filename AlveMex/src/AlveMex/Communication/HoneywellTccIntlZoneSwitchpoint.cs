/*
 * Holds one scheduled pair of heat and cool setpoints, either of which may be null.
 */
namespace AlveMex.Communication {
    internal class HoneywellTccIntlZoneSwitchpoint {
        internal double? HeatSetpoint { get; set; }
        
        internal double? CoolSetpoint { get; set; }
    }
}
