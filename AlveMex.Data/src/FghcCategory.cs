/*
 * Two categories, device and scene, and device is 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum FghcCategory
    {
        device,
        scene,
    }
}
