/*
 * Declares one cancellable async call that returns UPnP metadata text for a media object.
 */
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Upnp;

namespace AlveMex.Communication
{
    internal interface IUpnpMediaServer
    {
        Task<string> GetUpnpMetadataAsync(IMediaObject item, CancellationToken cancellationToken);
    }
}
