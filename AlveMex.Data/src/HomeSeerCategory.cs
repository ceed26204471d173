/*
 * Two categories, with device as 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum HomeSeerCategory
    {
        device,
        scene,
    }
}
