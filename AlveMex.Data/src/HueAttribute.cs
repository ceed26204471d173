/*
 * Attribute names starting with none, so an unset value is none rather than a real attribute.
 */
namespace AlveMex.Data
{
    public enum HueAttribute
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
