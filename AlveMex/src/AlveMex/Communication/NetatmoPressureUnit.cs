/*
 * Chooses the Netatmo pressure unit: mbar, inHg or mmHg.
 */
namespace AlveMex.Communication
{
    internal enum NetatmoPressureUnit
    {
        mbar,
        inHg,
        mmHg
    }
}
