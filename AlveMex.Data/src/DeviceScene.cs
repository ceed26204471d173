/*
 * A Device subtype adding no members, stored as Scene elements.
 */
namespace AlveMex.Data
{
    public class DeviceScene : Device
    {
    }
}
