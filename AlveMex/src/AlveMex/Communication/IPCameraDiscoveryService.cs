using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using Onvif;
using Onvif.Models;

namespace AlveMex.Communication
{
    /// <summary>
    /// Offers the ONVIF cameras found on the network beside entry by URL or IP address, and adds
    /// the camera the user saves in the setup editor.
    /// </summary>
    internal class IPCameraDiscoveryService : IDiscoveryService
    {
        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
        {
            var devices = new List<AlveMex.Data.BaseDeviceSource>();

            DiscoveryDevice[] onvifDevices = (await OnvifDiscovery.Discover(5, cancellationToken)).ToArray();
            foreach (var onvifDevice in onvifDevices)
            {
                onvifDevice.Url = onvifDevice.XAdresses.FirstOrDefault();
            }

            var camera = new AlveMex.Data.IPCamera();
            var editor = new IPCameraNewSourceEditor(camera, onvifDevices);
            if (await DeviceService.Current.AppManager.ShowEditorOnMain(editor, new EditorOptions { IsNameEntryVisible = false }) == EditorResult.Save)
            {
                devices.Add(camera);
            }

            return devices;
        }
    }
}
