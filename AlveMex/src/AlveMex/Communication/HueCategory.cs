/*
 * Sorts Hue items into lights, groups and scenes.
 */
namespace AlveMex.Communication
{
    internal enum HueCategory
    {
        light,
        group,
        scene,
    }
}
