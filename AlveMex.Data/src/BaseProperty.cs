/*
 * An empty generic abstract base with no members, so it serializes nothing.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public abstract class BaseProperty<T> 
    {
    }
}
