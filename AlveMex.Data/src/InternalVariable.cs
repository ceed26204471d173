/*
 * A BaseDeviceVariable subtype that adds no members; the local, remapped, scaled and property
 * variables all derive from it.
 */
namespace AlveMex.Data
{
    public class InternalVariable : BaseDeviceVariable
    {
    }
}
