using AlveMex.Communication;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BaseDeviceSource = AlveMex.Data.BaseDeviceSource;
using BaseDeviceVariable = AlveMex.Data.BaseDeviceVariable;

namespace AlveMex.App
{
    /// <summary>
    /// The designer's device members: descriptions, device objects, editors and plugins.
    /// </summary>
    internal static partial class DesignerExtensions
    {
        public static string GetDeviceDescription(ISourceInfo sourceType)
        {
            return sourceType.Description;
        }

        public static string GetDeviceIcon(ISourceInfo sourceType)
        {
            return sourceType.Logo;
        }

        public static bool GetCanSyncDeviceObjectsData(BaseDeviceSource source)
        {
            return DeviceFactory.Create(source).CanSyncDeviceObjects;
        }

        public static bool GetSupportsGetDevices(ISourceInfo sourceType)
        {
            return sourceType is BaseDeviceSource source && GetCanSyncDeviceObjectsData(source);
        }

        private static Communication.BaseDeviceSource GetRuntimeSource(BaseDeviceSource source)
        {
            return App.CommService.FindDeviceByName(source.Name) ?? DeviceFactory.Create(source);
        }

        /// <summary>
        /// The device objects the source reports (read from the device or its cloud).
        /// </summary>
        public static Task<IEnumerable<Device>> GetDevices(ISourceInfo sourceType)
        {
            return GetRuntimeSource((BaseDeviceSource)sourceType).GetAllDeviceObjects(CancellationToken.None);
        }

        /// <summary>
        /// Lets the user pick one of the devices; null when none was picked.
        /// </summary>
        public static async Task<Device> GetNewDevice(BaseDeviceSource source, IEnumerable<Device> devices)
        {
            var selected = await AppManagerBase.Current.SelectDevices(devices, new Device[0]);
            return selected.FirstOrDefault();
        }

        /// <summary>
        /// Reads the source's device objects and merges them into its device list.
        /// </summary>
        public static Task SyncDeviceObjects(BaseDeviceSource source)
        {
            return GetRuntimeSource(source).SyncDeviceObjects(CancellationToken.None);
        }

        /// <summary>
        /// The tile and details pages of every device type, by file name.
        /// </summary>
        public static IReadOnlyDictionary<string, object> AutoGenerateTemplates()
        {
            return new DeviceTileBuilder(false).BuildDevicePages();
        }

        public static Task<AlveMex.Data.Plugin> CreatePlugin(string code)
        {
            return DeviceManager.ImportPluginAsync(code);
        }

        public static void AddNewDevice(BaseDeviceSource source)
        {
            App.CommService.AddNewDevice(DeviceFactory.Create(source));
        }

        public static void DeleteDeviceSource(BaseDeviceSource source)
        {
            var runtimeSource = App.CommService.FindDeviceByName(source.Name);

            if (runtimeSource != null)
                App.CommService.RemoveSource(runtimeSource);
            else
                Devices.Current.Sources.Remove(source);
        }

        public static void CopyDeviceSettingsForNameChange(string oldName, string newName)
        {
            DeviceSettings.CopyDeviceSettingsForNameChange(oldName, newName);
        }

        public static Task RefreshHostAddressListIfNeeded()
        {
            return NetworkInformation.RefreshHostAddressList();
        }

        public static IEditor CreateSourceEditor(BaseDeviceSource source)
        {
            return new ExistingSourceEditor(GetRuntimeSource(source));
        }

        public static IEditor CreateEditor(BaseDeviceSource source, Device device)
        {
            return GetRuntimeSource(source).CreateDeviceEditor(device);
        }

        public static IEditor CreateEditor(BaseDeviceSource source, BaseDeviceVariable variable)
        {
            return GetRuntimeSource(source).CreateVariableEditor(variable);
        }
    }
}
