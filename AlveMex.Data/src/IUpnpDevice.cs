/*
 * Declares an interface with a single settable UDN string property.
 */
#pragma warning disable CS0108

namespace AlveMex.Data
{
    public interface IUpnpDevice
    {
        string UDN { get; set; }
    }
}
