/*
 * Holds two enums: link targets, device or group, and the brightness and power attributes.
 */
namespace AlveMex.Communication
{
    internal enum WeMoLinkCategory
    {
        device,
        group
    }

    internal enum WeMoLinkAttribute
    {
        brightness,
        power
    }
}
