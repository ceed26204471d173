/*
 * Distinguishes whether a control targets a device, a group or a scene.
 */
namespace AlveMex.Communication
{
    internal enum WinkControlType
    {
        Device,
        Group,
        Scene
    }
}
