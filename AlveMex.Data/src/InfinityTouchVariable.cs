/*
 * A CarrierVariable subtype that adds no members of its own.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class InfinityTouchVariable : CarrierVariable
    {
    }
}
