/*
 * Three categories, with light as 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum HueCategory
    {
        light,
        group,
        scene,
    }
}
