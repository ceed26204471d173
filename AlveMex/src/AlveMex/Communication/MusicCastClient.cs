/*
 * Enumerates three source kinds; Standard is first, so it is the default value zero.
 */
namespace AlveMex.Communication
{
    internal enum YamahaMusicCastSourceType
    {
        Standard,
        NetUsb,
        Tuner
    }

}
