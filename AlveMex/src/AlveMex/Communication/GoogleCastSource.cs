using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using Zeroconf;

namespace AlveMex.Communication
{
    internal class GoogleCastVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.GoogleCastVariable Data => base.Data as AlveMex.Data.GoogleCastVariable;
        public string Id => Data.Id;
        public GoogleCastAttribute Attribute => Data.Attribute;

        public GoogleCastVariable(AlveMex.Data.GoogleCastVariable data) : base(data)
        {
        }

        public override bool providesStatus() => Attribute != GoogleCastAttribute.MediaCommand && Attribute != GoogleCastAttribute.GroupCommand;
    }

    /// <summary>
    /// All cast devices on the network, found by mDNS (_googlecast._tcp); each device object is
    /// one cast device, identified by the "id" its announcement carries.
    /// </summary>
    internal class GoogleCast : BaseDeviceSource
    {
        readonly Dictionary<string, GoogleCastDevice> _devices = new Dictionary<string, GoogleCastDevice>();

        public GoogleCast(AlveMex.Data.GoogleCast data) : base(data, new GoogleCastVariableGenerator())
        {
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => true;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new GoogleCastVariable(data as AlveMex.Data.GoogleCastVariable);
        }

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers() => _devices.Values;

        internal override IEnumerable<IMediaServer> GetMediaServers() => _devices.Values;

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            foreach (var device in _devices.Values)
                device.Dispose();
            _devices.Clear();

            foreach (var variable in Variables.OfType<GoogleCastVariable>().Where(x => !string.IsNullOrEmpty(x.Id)))
            {
                if (!_devices.TryGetValue(variable.Id, out var device))
                {
                    device = new GoogleCastDevice(variable.Id);
                    _devices.Add(variable.Id, device);
                }
                device.Variables.Add(variable);
            }
        }

        static async Task<IReadOnlyList<IZeroconfHost>> Resolve(CancellationToken cancellationToken)
        {
            return await ZeroconfResolver.ResolveAsync(GoogleCastDiscoveryService.ServiceName, TimeSpan.FromSeconds(3), cancellationToken);
        }

        static string GetProperty(IService service, string name)
        {
            foreach (var properties in service?.Properties ?? Enumerable.Empty<IReadOnlyDictionary<string, string>>())
            {
                if (properties.TryGetValue(name, out var value))
                    return value;
            }
            return null;
        }

        static IService GetService(IZeroconfHost host)
        {
            host.Services.TryGetValue(GoogleCastDiscoveryService.ServiceName, out var service);
            return service ?? host.Services.Values.FirstOrDefault();
        }

        /// <summary>
        /// Looks the devices up by mDNS and connects each one found at its announced address.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            if (_devices.Count == 0)
                return;

            foreach (var host in await Resolve(cancellationToken))
            {
                var service = GetService(host);
                string id = GetProperty(service, "id");
                if (id != null && _devices.TryGetValue(id, out var device))
                {
                    device.Host = host.IPAddress;
                    device.Port = service?.Port ?? 8009;
                    device.Connect();
                }
            }
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            foreach (var device in _devices.Values)
                device.Disconnect();
            return Task.FromResult(0);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(1000, cancellationToken);
            foreach (var device in _devices.Values)
            {
                if (!string.IsNullOrEmpty(device.Host) && !device.IsConnected && !device.IsConnecting)
                    device.Connect();
                else if (device.IsConnected && device.HasViewSubscribers)
                    device.UpdatePlaybackTimeVariables();
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var castVariable = (GoogleCastVariable)variable;
            if (!_devices.TryGetValue(castVariable.Id, out var device))
                throw new Exception("The cast device was not found.");
            await device.SetAttribute(castVariable.Attribute, value);
        }

        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var result = new List<AlveMex.Data.Device>();
            foreach (var host in await Resolve(cancellationToken))
            {
                var service = GetService(host);
                string id = GetProperty(service, "id");
                if (id == null)
                    continue;
                var builder = new DeviceBuilder(id)
                {
                    Name = GetProperty(service, "fn") ?? host.DisplayName,
                    IsMediaControl = true,
                    IsMediaPlayback = true,
                    IsMediaPlaybackTime = true,
                    IsMediaPlaybackRepeat = true,
                    IsMediaPlaybackShuffle = true,
                    IsMediaBrowser = true,
                    IsAudioTrackData = true,
                    IsAudioVolume = true,
                    IsAudioMute = true
                };
                result.Add(builder.Build());
            }
            return result;
        }

        public override void Dispose()
        {
            foreach (var device in _devices.Values)
                device.Dispose();
            base.Dispose();
        }
    }

    /// <summary>
    /// Cast values: volume is a level from 0 to 1, mute and shuffle "true"/"false", the player
    /// state PLAYING/PAUSED/STOPPED and the repeat mode REPEAT_OFF/REPEAT_ALL/REPEAT_SINGLE.
    /// </summary>
    internal class GoogleCastVariableGenerator : MediaPlayerVariableGenerator
    {
        AlveMex.Data.GoogleCastVariable CreateCastVariable(Device device, GoogleCastAttribute attribute)
        {
            return new AlveMex.Data.GoogleCastVariable { Id = device.Id, Attribute = attribute };
        }

        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device) => CreateRemappedMuteVariable(CreateCastVariable(device, GoogleCastAttribute.Mute));

        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            return new AlveMex.Data.ScaledVariable(CreateCastVariable(device, GoogleCastAttribute.Volume))
            {
                InputLow = 0,
                InputHigh = 1,
                InputDecimalPlaces = 2,
                OutputLow = 0,
                OutputHigh = 100,
                OutputDecimalPlaces = 0
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCastVariable(device, GoogleCastAttribute.PlaybackStatus));
            variable.AddMapping("PAUSED", "Pause");
            variable.AddMapping("PLAYING", "Play");
            variable.AddMapping("STOPPED", "Stop");
            variable.AddMapping("NEXT", "SkipForward");
            variable.AddMapping("PREVIOUS", "SkipBackward");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCastVariable(device, GoogleCastAttribute.PlaybackShuffle));
            variable.AddMapping("false", "Disabled");
            variable.AddMapping("true", "Enabled");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCastVariable(device, GoogleCastAttribute.PlaybackRepeat));
            variable.AddMapping("REPEAT_ALL", "All");
            variable.AddMapping("REPEAT_OFF", "Off");
            variable.AddMapping("REPEAT_SINGLE", "One");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.MediaCommand);
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.SupportedMediaCommands);
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.PlaybackTime);
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.AudioTrackDataTitle);
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.AudioTrackDataArtist);
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.AudioTrackDataAlbum);
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.AudioTrackDataAlbumArtUri);
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.AudioTrackDataDuration);
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device) => CreateCastVariable(device, GoogleCastAttribute.AudioTrackDataSource);
    }
}
