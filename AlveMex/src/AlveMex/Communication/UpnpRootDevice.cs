/*
 * Drives one UPnP root device, found by its UDN, and maps the stored variables onto the embedded
 * devices it supports. Connect and DoWork do nothing. The real setup runs in PrepareWorker: after
 * FinishedLoadingAllVariables marks the set dirty, Initialize reads the device description at
 * Location and builds one child handler per supported embedded device. Each child is then
 * connected against the base of Location. Writes from the view go to the child whose key matches
 * the variable's Id. A change of the device's location, reported through UpnpLocations, cancels
 * the running task. GetAutoGenObjects reads the description on its own and does not use the
 * children.
 */
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class UpnpRootDevice : BaseDeviceSource, IUpnpDevice
    {
        public new Data.UpnpRootDevice Data
        {
            get { return base.Data as Data.UpnpRootDevice; }
        }

        public string UDN
        {
            get { return Data.UDN; }
            set { Data.UDN = value; }
        }

        /// <summary>
        /// Null until PrepareConnect has run; CanConnect, PrepareWorker and each child connection
        /// all depend on it.
        /// </summary>
        internal Uri Location { get; private set; }

        protected override bool CanConnect
        {
            get { return NetworkInformation.IsAccessible(Location, false); }
        }

        /// <summary>
        /// Children keyed by device Udn; empty until Initialize has run, and rebuilt each time it
        /// runs.
        /// </summary>
        Dictionary<string, UpnpRootDeviceChild> _devices;
        /// <summary>
        /// Set by FinishedLoadingAllVariables and cleared only when Initialize finishes, so a
        /// failed Initialize is retried on the next PrepareWorker.
        /// </summary>
        bool _isDirty;

        public UpnpRootDevice(Data.UpnpRootDevice data)
            : base(data, new UpnpRootDeviceVariableGenerator())
        {
            _devices = new Dictionary<string, UpnpRootDeviceChild>();
            
            // The handler is registered under the UDN held at this point; Dispose removes it under
            // the UDN held then.
            UpnpLocations.AddLocationChangedHandler(UDN, OnLocationChanged);
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            // The cast throws InvalidCastException if source is any other kind of device source.
            return (UDN == ((UpnpRootDevice)source).UDN);
        }

        public override void Dispose()
        {
            UpnpLocations.RemoveLocationChangedHandler(UDN, OnLocationChanged);
        }

        void OnLocationChanged(object sender, Uri location)
        {
            // Stops the task that is working against the old location; a later PrepareConnect
            // reads the new location from UpnpLocations.
            CancelCurrentTask();
        }

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers()
        {
            // Only media renderer children are returned, so the result is empty until Initialize
            // has built them.
            return _devices.Values.OfType<UpnpMediaRenderer1>();
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            // If data is not a UPnP variable record, the as-cast passes null to the wrapper.
            return new UpnpDeviceVariable(data as Data.UpnpDeviceVariable);
        }

        protected override void PrepareConnect()
        {
            base.PrepareConnect();
            Location = UpnpLocations.GetLocationUri(UDN);
        }

        protected override Task Connect(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            if (_isDirty)
            {
                await Initialize(Location, cancellationToken);
            }

            foreach (UpnpRootDeviceChild child in _devices.Values)
            {
                // Every child gets the same base URI, taken from the root description's location.
                await child.Connect(Location.GetBaseUri(), cancellationToken);
            }
        }

        protected override async Task Disconnect(CancellationToken cancellationToken)
        {
            foreach (UpnpRootDeviceChild child in _devices.Values)
            {
                // Failures are ignored for each child, so one failing child does not stop the
                // others from disconnecting.
                try
                {
                    await child.Disconnect(cancellationToken);
                }
                catch { }
            }
        }

        protected override Task DoWork(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        async Task Initialize(Uri uri, CancellationToken cancellationToken)
        {
            // The children are rebuilt from scratch so that devices gone from the description or
            // from the variable set do not linger.
            _devices.Clear();

            AlveMex.Net.Upnp.Data.Root model = await UpnpLocations.GetRootData(uri, cancellationToken);

            // The foreach cast throws InvalidCastException for any variable that is not a
            // UpnpDeviceVariable.
            foreach (UpnpDeviceVariable variable in Variables)
            {
                if (variable.Id == null)
                {
                    continue;
                }

                string id = variable.Id;
                UpnpRootDeviceChild child = null;

                // A child is created the first time an Id is met and reused for later variables
                // with the same key. For example, two variables for one dimmable light share one
                // UpnpDimmableLight1.
                if (!_devices.TryGetValue(id, out child))
                {
                    AlveMex.Net.Upnp.Data.Device device = model.RootDevice.Find(id);

                    if (device != null)
                    {
                        // Only these device types get a handler. Any other type, or an Id missing
                        // from the description, leaves child null, so the variable is dropped.
                        switch (device.DeviceType)
                        {
                            case "urn:schemas-upnp-org:device:BinaryLight:1":
                                child = new UpnpBinaryLight1(this, device);
                                _devices.Add(child.Id, child);
                                break;
                            case "urn:schemas-upnp-org:device:DimmableLight:1":
                                child = new UpnpDimmableLight1(this, device);
                                _devices.Add(child.Id, child);
                                break;
                            case "urn:schemas-upnp-org:device:MediaRenderer:1":
                            case "urn:schemas-upnp-org:device:MediaRenderer:2":
                                // supporting multiple instances of AVTransport and RenderingControl w/ device objects is tough due to player conflicts
                                string tileGroup = deviceService.AppManager.SupportsDeviceObjects ? id : Data.Name;
                                child = new UpnpMediaRenderer1(this, device, tileGroup);
                                _devices.Add(child.Id, child);
                                break;
                        }
                    }
                    else
                    {
                        child = null;
                    }
                }

                // Variables with no handler are skipped here, not rejected.
                child?.Variables.Add(variable);
            }

            _isDirty = false;
        }

        public override void FinishedLoadingAllVariables()
        {
            _isDirty = true;
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            UpnpDeviceVariable upnpVariable = (UpnpDeviceVariable) variable;
            // The indexer throws KeyNotFoundException if the variable's device has no child, for
            // example before Initialize or for an unsupported device type.
            UpnpRootDeviceChild child = _devices[upnpVariable.Id];

            await child.SetAttribute(upnpVariable.Attribute, value, cancellationToken);
        }

        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            List<AlveMex.Data.Device> objects = new List<AlveMex.Data.Device>();

            // The description is fetched fresh from the current location instead of being taken
            // from the children, so this works without a connection.
            Uri uri = UpnpLocations.GetLocationUri(UDN);
            var root = await UpnpLocations.GetRootData(uri, cancellationToken);

            AddDevices(root.RootDevice, objects);

            return objects;
        }

        void AddDevices(Net.Upnp.Data.Device currentModel, List<AlveMex.Data.Device> list)
        {
            // Each supported type becomes one builder with its capability flags. A media renderer,
            // version 1 or 2, gets the full browse, track, volume, mute and playback set.
            switch (currentModel.DeviceType)
            {
                case "urn:schemas-upnp-org:device:BinaryLight:1":
                    {
                        AlveMex.AutoGen.Objects.DeviceBuilder device = new DeviceBuilder(currentModel.Udn);
                        device.Name = currentModel.FriendlyName;
                        device.IsSwitch = true;

                        list.Add(device.Build());
                        break;
                    }
                case "urn:schemas-upnp-org:device:DimmableLight:1":
                    {
                        AlveMex.AutoGen.Objects.DeviceBuilder device = new DeviceBuilder(currentModel.Udn);
                        device.Name = currentModel.FriendlyName;
                        device.IsSwitch = true;
                        device.IsSwitchLevel = true;

                        list.Add(device.Build());
                        break;
                    }
                case "urn:schemas-upnp-org:device:MediaRenderer:1":
                case "urn:schemas-upnp-org:device:MediaRenderer:2":
                    {
                        AlveMex.AutoGen.Objects.DeviceBuilder device = new DeviceBuilder(currentModel.Udn);
                        device.Name = currentModel.FriendlyName;
                        device.IsMediaBrowser = true;
                            device.IsAudioTrackData = true;
                            device.IsMediaPlaybackTime = true;
                            device.IsAudioVolume = true;
                            device.IsAudioMute = true;
                            device.IsMediaControl = true;
                            device.IsMediaPlayback = true;
                            device.IsMediaPlaybackRepeat = true;
                            device.IsMediaPlaybackShuffle = true;

                        list.Add(device.Build());
                        break;
                    }

            }

            // Embedded devices are visited depth-first after their parent, including those under
            // unsupported parents. For example, an unknown root type holding a BinaryLight yields
            // one switch object.
            if (currentModel.Devices != null)
            {
                foreach (Net.Upnp.Data.Device child in currentModel.Devices)
                {
                    this.AddDevices(child, list);
                }
            }
        }
    }
}
