/*
 * Two lowercase categories, device and scene; device is the default zero value.
 */
namespace AlveMex.Communication
{
    internal enum VeraCategory
    {
        device,
        scene
    }
}
