/*
 * Three categories, with device as 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum InsteonCategory
    {
        device,
        room,
        scene,
    }
}
