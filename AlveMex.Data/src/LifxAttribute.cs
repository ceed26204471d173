/*
 * Attribute names beginning with none, so an unset value means none.
 */
namespace AlveMex.Data
{
    public enum LifxAttribute
    {
        none,
        brightness,
        color,
        color_temperature,
        connected,
        power,
    }
}
