using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Devices.Portable;
using Windows.Storage;

namespace AlveMex.PortableDevices
{
    /// <summary>
    /// Portable device manager.
    /// </summary>
    public class PortableDeviceManager
    {
        /// <summary>
        /// Interrogates the system for portable devices and loads a collection of attached devices.
        /// </summary>
        /// <returns>The collection of loaded portable devices.</returns>
        public static async Task<ObservableCollection<PortableDevice>> GetDevices()
        {
            DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(StorageDevice.GetDeviceSelector());
            ObservableCollection<PortableDevice> deviceList = new ObservableCollection<PortableDevice>();
            foreach (DeviceInformation device in devices)
            {
                // The device is opened as a storage folder so it can be browsed like any other
                // folder.
                StorageFolder folder = StorageDevice.FromId(device.Id);
                PortableDevice portableDevice = new PortableDevice(folder, device.Id);
                // The top-level folders are loaded at once, so the device branches can be expanded
                // as soon as the list is shown.
                await portableDevice.LoadFolders();
                deviceList.Add(portableDevice);
            }

            return deviceList;
        }

        /// <summary>
        /// Copies a file to the portable device.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        /// <param name="destinationDirectory">The device destination directory.</param>
        /// <param name="fileName">The local name of the file to copy.</param>
        public static async Task CopyFileToDevice(string deviceID, string destinationDirectory, string fileName)
        {
            DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(StorageDevice.GetDeviceSelector());
            // Devices are listed again before copying, because the device may have been unplugged
            // since it was picked.
            if (devices.Any(device => device.Id == deviceID))
            {
                // The destination is looked up from the device root, using the path the picker
                // returned.
                StorageFolder folder = await StorageDevice.FromId(deviceID).GetFolderAsync(destinationDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                StorageFile sourceFile = await StorageFile.GetFileFromPathAsync(fileName);
                // If a file with the same name is already in the destination, it is replaced.
                await sourceFile.CopyAsync(folder, sourceFile.Name, NameCollisionOption.ReplaceExisting);
            }
            else
            {
                throw new Exception("The device is not connected!");
            }
        }
    }
}
