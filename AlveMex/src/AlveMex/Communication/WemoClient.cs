using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Upnp;

namespace AlveMex.Communication
{
    /// <summary>
    /// The WeMo switches, dimmers and Insight plugs of the network in one source; a device is its
    /// UDN (the Id of its variables and device objects). Each one found by SSDP (UpnpLocations) gets
    /// its description (setup.xml) read and its basic-event service subscribed: BinaryState and
    /// brightness come from its events and are set through SetBinaryState.
    /// </summary>
    internal class WemoClient : BaseDeviceSource
    {
        readonly string[] _udns;
        readonly Dictionary<string, BelkinBasicEventService> _services = new Dictionary<string, BelkinBasicEventService>();

        public new AlveMex.Data.WemoClient Data => base.Data as AlveMex.Data.WemoClient;

        public WemoClient(AlveMex.Data.WemoClient data) : base(data, new WemoClientVariableGenerator())
        {
            _udns = data.Variables.OfType<AlveMex.Data.WemoClientVariable>().Select(x => x.Id).Concat(data.Devices.Select(x => x.Id))
                .Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();
            // A device answering from another address makes the source connect again.
            foreach (string udn in _udns)
                UpnpLocations.AddLocationChangedHandler(udn, OnLocationChanged);
        }

        protected override bool CanConnect => _udns.Any(x => NetworkInformation.IsAccessible(UpnpLocations.GetLocationUri(x), false));

        public override bool CanMerge(BaseDeviceSource source) => true;

        public override void Dispose()
        {
            foreach (string udn in _udns)
                UpnpLocations.RemoveLocationChangedHandler(udn, OnLocationChanged);
        }

        void OnLocationChanged(object sender, Uri location)
        {
            CancelCurrentTask();
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new WemoClientVariable(data as AlveMex.Data.WemoClientVariable);
        }

        /// <summary>
        /// Reads the description of every device found so far; a device not found yet is left out
        /// until the next connect.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _services.Clear();
            foreach (string udn in _udns)
            {
                Uri location = UpnpLocations.GetLocationUri(udn);
                if (location == null)
                    continue;
                var root = await UpnpLocations.GetRootData(location, cancellationToken);
                var service = new BelkinBasicEventService(root.RootDevice);
                service.UpdateBaseUri(location.GetBaseUri());
                service.AddStateChangedHandler((s, e) => UpdateVariables(udn, service));
                _services[udn] = service;
            }
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);
            foreach (var service in _services.Values)
                await service.Connect(service.UrlBase, cancellationToken);
        }

        protected override async Task Disconnect(CancellationToken cancellationToken)
        {
            foreach (var service in _services.Values)
            {
                try
                {
                    await service.Disconnect(cancellationToken);
                }
                catch { }
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var data = ((WemoClientVariable)variable).Data;
            if (!_services.TryGetValue(data.Id ?? "", out var service))
                throw new Exception($"The WeMo device {data.Id} has not been found on the network.");
            if (data.Attribute == WemoClientAttribute.brightness)
                await service.SetBrightness(value, cancellationToken);
            else
                await service.SetBinaryState(value, cancellationToken);
        }

        /// <summary>
        /// The devices the last WeMo search found.
        /// </summary>
        internal override async Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var discovery = (WemoDiscoveryService)DiscoveryServices.Get(typeof(WeMoDevice));
            return await discovery.GetAllWemoDevices(cancellationToken);
        }

        void UpdateVariables(string udn, BelkinBasicEventService service)
        {
            foreach (WemoClientVariable variable in Variables.OfType<WemoClientVariable>().Where(x => x.Data.Id == udn))
            {
                string value = variable.Data.Attribute == WemoClientAttribute.brightness ? service.Brightness : service.BinaryState;
                if (value != null)
                    variable.SetVariable(value);
            }
        }
    }

    internal class WemoClientVariable : BaseDeviceVariable
    {
        public WemoClientVariable(AlveMex.Data.WemoClientVariable data) : base(data)
        {
        }

        public new AlveMex.Data.WemoClientVariable Data => base.Data as AlveMex.Data.WemoClientVariable;
    }

    /// <summary>
    /// On/off ("0"/"1") of every WeMo device, and the brightness (0 to 100) of a dimmer.
    /// </summary>
    internal class WemoClientVariableGenerator : BaseVariableGenerator
    {
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.WemoClientVariable { Id = device.Id, Attribute = WemoClientAttribute.binary_state });
            variable.AddMapping("0", "Off");
            variable.AddMapping("1", "On");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            return new AlveMex.Data.WemoClientVariable { Id = device.Id, Attribute = WemoClientAttribute.brightness };
        }
    }
}
