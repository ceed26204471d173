/*
 * Names the Hue attributes a light, group or scene may report.
 */
namespace AlveMex.Communication
{
    internal enum HueAttribute
    {
        none,
        brightness,
        color,
        color_temperature,
        effect,
        power,
        reachable,
        scene,
        supported_scenes,
    }
}
