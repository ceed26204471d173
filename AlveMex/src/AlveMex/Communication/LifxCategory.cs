/*
 * Sorts Lifx items into lights, groups and scenes.
 */
namespace AlveMex.Communication
{
    internal enum LifxCategory
    {
        light,
        group,
        scene,
    }
}
