/*
 * Holds Kasa item categories; device is the sole member.
 */
namespace AlveMex.Communication
{
    internal enum KasaCategory
    {
        device,
    }
}
