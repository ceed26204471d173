using Windows.Devices.Enumeration;
using Windows.Devices.Portable;
using Windows.Storage;

namespace AlveMex.PortableDevices
{
    /// <summary>
    /// Represents a portable device.
    /// </summary>
    public class PortableDevice : PortableDeviceFolder
    {
        /// <summary>
        /// Gets or sets the DeviceID property.
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="folder">The IStorageFolder representing the portable device.</param>
        /// <param name="deviceID">The device ID.</param>
        public PortableDevice(StorageFolder folder, string deviceID) : base(folder)
        {
            // The device is the root folder of its tree, so its Parent stays null; the folder
            // picker relies on that to stop walking up and to find the device.
            DeviceID = deviceID;
        }
    }
}
