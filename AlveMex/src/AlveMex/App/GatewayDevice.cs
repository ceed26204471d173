/*
 * Concrete gateway device that passes its gateway straight to GatewayDeviceBase.
 */
using AlveMex.Data;
namespace AlveMex.App
{
    internal sealed class GatewayDevice : GatewayDeviceBase
    {
        public GatewayDevice(MyQGateway gateway) : base(gateway)
        {
        }
    }
}
