/*
 * Holds the settings for scaling one input variable: an input low/high range, an output low/high
 * range and the decimal places for each side. All of these start at zero.
 */
namespace AlveMex.Data
{
    public class ScaledVariable : InternalVariable, IInputVariable
    {
        public BaseDeviceVariable InputVariable { get; }

        public int InputDecimalPlaces { get; set; }
        public double InputLow { get; set; }
        public double InputHigh { get; set; }
        public int OutputDecimalPlaces { get; set; }
        public double OutputLow { get; set; }
        public double OutputHigh { get; set; }

        public ScaledVariable(BaseDeviceVariable inputVariable)
        {
            InputVariable = inputVariable;
            InputDecimalPlaces = 0;
            OutputDecimalPlaces = 0;
        }
    }
}
