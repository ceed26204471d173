/*
 * Finds Zipato boxes by authorizing a discovery-mode client as V3, listing its boxes and logging
 * out. It then logs in again as V2 and appends the second box list to the first. The client is
 * disposed when the method returns on any path.
 */
using AlveMex.Data;
using System.Linq;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class ZipatoDiscoveryService : IDiscoveryService
    {
        public async Task<System.Collections.Generic.IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(System.Threading.CancellationToken cancellationToken)
        {
            using (var client = new ZipatoClient(new Data.ZipatoClient()))
            {
                client.Data.Version = ZipatoVersion.V3;
                client.Discovery = true;

                if (await client.Authorize())
                {
                    await client.DelayFix(cancellationToken);

                    var defaultBoxes = await client.GetBoxList(cancellationToken);
                    await client.Logout(cancellationToken);

                    // The second pass runs only if the version is still V3 after the calls above.
                    if (client.Data.Version == ZipatoVersion.V3)
                    {
                        try
                        {
                            client.Data.Version = ZipatoVersion.V2;
                            await client.Login(cancellationToken);
                            var additionalBoxes = await client.GetBoxList(cancellationToken);
                            await client.Logout(cancellationToken);
                            await client.DelayFix(cancellationToken);
                            return defaultBoxes.Concat(additionalBoxes);
                        }
                        catch
                        {
                            return defaultBoxes;
                        }
                    }

                    await client.DelayFix(cancellationToken);
                    return defaultBoxes;
                }
                // A failed authorization returns an empty array, never null.
                return new Data.BaseDeviceSource[0];
            }
        }
    }
}
