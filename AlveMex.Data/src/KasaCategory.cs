/*
 * A single-member category enum where device is 0 and the only defined value.
 */
namespace AlveMex.Data
{
    public enum KasaCategory
    {
        device,
    }
}
