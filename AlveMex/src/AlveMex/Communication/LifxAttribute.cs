/*
 * Names Lifx attributes; none is first, so it is the default.
 */
namespace AlveMex.Communication
{
    internal enum LifxAttribute
    {
        none,
        brightness,
        color,
        color_temperature,
        connected,
        power,
    }
}
