/*
 * Chooses metric or imperial units for Netatmo; metric is default.
 */
namespace AlveMex.Communication
{
    internal enum NetatmoUnit
    {
        MetricSystem,
        ImperialSystem
    }
}
