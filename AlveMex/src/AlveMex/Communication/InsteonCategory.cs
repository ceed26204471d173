/*
 * Sorts Insteon items into devices, rooms and scenes.
 */
namespace AlveMex.Communication
{
    internal enum InsteonCategory
    {
        device,
        room,
        scene
    }
}
