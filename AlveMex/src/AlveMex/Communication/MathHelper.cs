/*
 * Maps a value linearly between ranges; for example, 5 in 0–10 maps to 50 in 0–100.
 */
namespace AlveMex.Communication
{
    static class MathHelper
    {
        public static double RescaleValue(double value, double oldMin, double oldMax, double newMin, double newMax)
        {
            return (newMax - newMin) / (oldMax - oldMin) * (value - oldMin) + newMin;
        }
    }
}
