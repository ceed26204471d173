extern alias StandIns;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xunit;
using Data = AlveMex.Data;
using Devices = StandIns::AlveMex.Devices;

namespace AlveMex.Tests
{
    /// <summary>
    /// The LAN sources: a project whose first source can't be created, and the Harmony,
    /// HomeSeer, Home Assistant, WeMo and UPnP root device sources against their stubs/Devices modes, run here.
    /// </summary>
    public class LanSourcesTests
    {
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task AProjectWhoseFirstSourceCantBeCreatedLoadsTheOtherSourcesAndTheScenes()
        {
            var device = new Data.VirtualDevice { Name = "Virtual" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Light", DefaultValue = "off" });
            // A legacy kind the upgrade turns into a root device: a project never runs it.
            await using var run = AppRun.CreateProject(new Data.UpnpBinaryLight1 { Name = "Old", UDN = "uuid:old" }, device);
            var scenes = new Data.Scenes();
            scenes.Items.Add(new Data.Scene
            {
                Name = "Night",
                DisplayName = "Night",
                Actions = new ObservableCollection<Data.X.ActionBase> { new Data.X.DataAction { Binding = "{Binding Virtual.Light}", Value = "on" } },
            });
            using (var stream = File.Create(Path.Combine(run.ProjectPath, Data.Scenes.FileName)))
            {
                new XmlSerializer(typeof(Data.Scenes)).Serialize(stream, scenes);
            }
            await run.StartAsync();
            var service = run.CommService;

            Assert.Contains("UpnpBinaryLight1 is not supported", run.Screen);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Light") == "off"), "the source after it" + run.Screen);
            await service.SetVariableValueAsync("Night.Scene", "", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Light") == "on"), "the scene runs");
        }

        [Fact]
        public async Task HarmonyHubShowsTheRunningActivityAndStartsOne()
        {
            int port = FreePort();
            using var stop = new CancellationTokenSource();
            var hub = Devices.HarmonyHub.RunAsync(port, stop.Token);
            try
            {
                var source = new Data.HarmonyHub { Name = "Harmony", HostName = "127.0.0.1:" + port };
                source.Variables.Add(new Data.HarmonyVariable { Name = "Harmony.WatchTV", Category = Data.HarmonyCategory.activity, Identifier = "30001", Attribute = Data.HarmonyAttribute.on });
                source.Variables.Add(new Data.HarmonyVariable { Name = "Harmony.Activity", Category = Data.HarmonyCategory.activity, Identifier = "30001", Attribute = Data.HarmonyAttribute.state });
                await using var run = AppRun.CreateProject(source);
                await run.StartAsync();
                var service = run.CommService;

                Assert.True(await AppRun.Until(() => service.GetVariableValue("Harmony.Activity") == "PowerOff"), "state digest: " + service.GetVariableValue("Harmony.Activity") + run.Screen);
                await service.SetVariableValueAsync("Harmony.WatchTV", "true", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Harmony.Activity") == "Watch TV"), "started: " + service.GetVariableValue("Harmony.Activity"));
                Assert.Equal("true", service.GetVariableValue("Harmony.WatchTV"));
            }
            finally
            {
                stop.Cancel();
                await hub;
            }
        }

        [Fact]
        public async Task HomeSeerSourceReadsADeviceAndSetsItByValueAndByLabel()
        {
            int port = FreePort();
            using var stop = new CancellationTokenSource();
            var server = Devices.HomeSeerServer.RunAsync(port, "admin", "secret", stop.Token);
            try
            {
                var source = new Data.HomeSeerClient { Name = "HomeSeer", HostName = "127.0.0.1:" + port, Username = "admin", Password = "secret", RefreshRate = 200 };
                source.Variables.Add(new Data.HomeSeerVariable { Name = "HomeSeer.Lamp", Identifier = 101, Attribute = "label" });
                source.Variables.Add(new Data.HomeSeerVariable { Name = "HomeSeer.LampValue", Identifier = 101, Attribute = "value" });
                await using var run = AppRun.CreateProject(source);
                await run.StartAsync();
                var service = run.CommService;

                Assert.True(await AppRun.Until(() => service.GetVariableValue("HomeSeer.Lamp") == "Off"), "status: " + service.GetVariableValue("HomeSeer.Lamp") + run.Screen);
                await service.SetVariableValueAsync("HomeSeer.LampValue", "100", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("HomeSeer.Lamp") == "On"), "by value: " + service.GetVariableValue("HomeSeer.Lamp"));
                await service.SetVariableValueAsync("HomeSeer.Lamp", "Off", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("HomeSeer.LampValue") == "0"), "by label: " + service.GetVariableValue("HomeSeer.LampValue"));
            }
            finally
            {
                stop.Cancel();
                await server;
            }
        }

        /// <summary>
        /// A TV media player of a Home Assistant hub (signed in on its page at the start) whose media_channel is "News One (101)".
        /// </summary>
        [Fact]
        public async Task HomeAssistantTvShowsItsChannelNumberAndItsChannelName()
        {
            int port = FreePort();
            string states = Path.GetTempFileName();
            File.WriteAllText(states, "[{\"entity_id\":\"media_player.tv\",\"state\":\"playing\",\"attributes\":{\"device_class\":\"tv\",\"media_channel\":\"News One (101)\"}}]");
            using var stop = new CancellationTokenSource();
            var hub = Devices.HomeAssistantHub.RunAsync(port, "alvemex", states, stop.Token);
            try
            {
                // A new name: no token of an earlier run (which this hub did not give) is kept for it.
                var source = new Data.HomeAssistant { Name = "HomeAssistant" + Guid.NewGuid().ToString("N"), InternalUrl = "ws://127.0.0.1:" + port };
                source.Devices.Add(new Data.Device { Id = "media_player.tv", Name = "TV", Capabilities = "TvChannel" });
                await using var run = AppRun.CreateProject(source);
                await run.StartAsync();
                var service = run.CommService;

                Assert.True(await AppRun.Until(() => service.GetVariableValue("TV.TvChannel.Number") == "101", 8000), "number: " + service.GetVariableValue("TV.TvChannel.Number") + run.Screen);
                Assert.Equal("News One", service.GetVariableValue("TV.TvChannel.Name"));
            }
            finally
            {
                stop.Cancel();
                await hub;
                File.Delete(states);
            }
        }

        /// <summary>
        /// An SSDP search that ends by its timeout, its token never cancelled, closes the socket it searched from.
        /// </summary>
        [Fact]
        public async Task AnSsdpSearchEndedByItsTimeoutClosesItsSocket()
        {
            await using var run = AppRun.CreateProject();
            await run.StartAsync();
            int ssdpPort = FreePort();
            using var group = new UdpClient(new IPEndPoint(IPAddress.Loopback, ssdpPort));
            Xamarin.Essentials.Preferences.Set("SsdpPort", ssdpPort);
            try
            {
                var search = new AlveMex.Net.Upnp.UpnpDiscovery().Search(CancellationToken.None, 1);
                var request = await group.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5));
                Assert.StartsWith("M-SEARCH", System.Text.Encoding.UTF8.GetString(request.Buffer));
                await search.WaitAsync(TimeSpan.FromSeconds(5));

                // Its address and port are free again.
                using var again = new UdpClient(request.RemoteEndPoint);
            }
            finally
            {
                Xamarin.Essentials.Preferences.Set("SsdpPort", 1900);
            }
        }

        /// <summary>
        /// The switch is found by SSDP, its setup.xml (urn:Belkin:device-1-0) read, and its state
        /// comes only from its events.
        /// </summary>
        [Fact]
        public async Task WemoSwitchIsFoundReadFromItsEventsAndSwitched()
        {
            int port = FreePort(), ssdpPort = FreePort();
            using var stop = new CancellationTokenSource();
            var wemo = Devices.WemoSwitch.RunAsync(port, ssdpPort, stop.Token);
            Xamarin.Essentials.Preferences.Set("SsdpPort", ssdpPort);
            try
            {
                var source = new Data.WemoClient { Name = "Wemo" };
                source.Variables.Add(new Data.WemoClientVariable { Name = "Wemo.Switch", Id = Devices.WemoSwitch.Udn, Attribute = Data.WemoClientAttribute.binary_state });
                await using var run = AppRun.CreateProject(source);
                await run.StartAsync();
                var service = run.CommService;

                Assert.True(await AppRun.Until(() => service.GetVariableValue("Wemo.Switch") == "0", 10000), "initial event: " + service.GetVariableValue("Wemo.Switch") + run.Screen);
                await service.SetVariableValueAsync("Wemo.Switch", "1", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Wemo.Switch") == "1"), "event after the change: " + service.GetVariableValue("Wemo.Switch"));
            }
            finally
            {
                Xamarin.Essentials.Preferences.Set("SsdpPort", 1900);
                stop.Cancel();
                await wemo;
            }
        }

        /// <summary>
        /// A root device (the Sonos stand-in, which notifies only callbacks on 127.0.0.1): its
        /// renderer's volume comes from the RenderingControl events, and its playing position, which
        /// the stand-in reports with a seven-digit fraction of a second ("0:00:42.5000000"), shows
        /// as 0:42 and on.
        /// </summary>
        [Fact]
        public async Task UpnpRootDeviceTakesItsRenderersVolumeFromAnEventAndShowsItsPlayingPosition()
        {
            int port = FreePort(), ssdpPort = FreePort();
            using var stop = new CancellationTokenSource();
            var player = Devices.SonosPlayer.RunAsync(port, stop.Token, ssdpPort);
            Xamarin.Essentials.Preferences.Set("SsdpPort", ssdpPort);
            try
            {
                var source = new Data.UpnpRootDevice { Name = "Player", UDN = Devices.SonosPlayer.Udn };
                source.Variables.Add(new Data.UpnpDeviceVariable { Name = "Player.Volume", Id = Devices.SonosPlayer.Udn + "_MR", Attribute = Data.UpnpDeviceAttribute.volume });
                source.Variables.Add(new Data.UpnpDeviceVariable { Name = "Player.State", Id = Devices.SonosPlayer.Udn + "_MR", Attribute = Data.UpnpDeviceAttribute.transport_state });
                source.Variables.Add(new Data.UpnpDeviceVariable { Name = "Player.Position", Id = Devices.SonosPlayer.Udn + "_MR", Attribute = Data.UpnpDeviceAttribute.relative_time_position });
                await using var run = AppRun.CreateProject(source);
                await run.StartAsync();
                var service = run.CommService;

                Assert.True(await AppRun.Until(() => service.GetVariableValue("Player.Volume") == "20", 10000), "initial event: " + service.GetVariableValue("Player.Volume") + run.Screen);
                await service.SetVariableValueAsync("Player.Volume", "35", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Player.Volume") == "35"), "event after the change: " + service.GetVariableValue("Player.Volume"));

                await service.SetVariableValueAsync("Player.State", "play", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Player.State") == "play"), "playing: " + service.GetVariableValue("Player.State"));
                Assert.True(await AppRun.Until(() => System.Text.RegularExpressions.Regex.IsMatch(service.GetVariableValue("Player.Position") ?? "", "^0:4[2-9]$"), 5000), "position: " + service.GetVariableValue("Player.Position"));
            }
            finally
            {
                Xamarin.Essentials.Preferences.Set("SsdpPort", 1900);
                stop.Cancel();
                await player;
            }
        }

        /// <summary>
        /// A UPnP service description: a state variable's allowed values are read as their texts.
        /// </summary>
        [Fact]
        public void UpnpServiceDescriptionReadsTheAllowedValues()
        {
            var xml = "<scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><serviceStateTable><stateVariable sendEvents=\"no\"><name>PlayMode</name><dataType>string</dataType>"
                + "<allowedValueList><allowedValue>NORMAL</allowedValue><allowedValue>SHUFFLE</allowedValue></allowedValueList></stateVariable></serviceStateTable></scpd>";
            var scpd = (Net.Upnp.Data.Scpd)new XmlSerializer(typeof(Net.Upnp.Data.Scpd), null, null, null, "urn:schemas-upnp-org:service-1-0").Deserialize(new StringReader(xml));

            Assert.Equal("NORMAL SHUFFLE", string.Join(" ", scpd.StateVariables[0].AllowedValues));
        }
    }
}
