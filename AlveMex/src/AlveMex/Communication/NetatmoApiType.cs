/*
 * Tells Netatmo APIs apart; default value is Camera, not Unknown.
 */
namespace AlveMex.Communication
{
    internal enum NetatmoApiType
    {
        Camera,
        Energy,
        Weather,
        Unknown
    }
}
