extern alias StandIns;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AlveMex.HeadlessHost;
using Xamarin.Forms;
using Xunit;
using Data = AlveMex.Data;
using Devices = StandIns::AlveMex.Devices;

namespace AlveMex.Tests
{
    /// <summary>
    /// A Denon/Marantz zone's percent volume, a webOS TV's power on by wake-on-LAN, and
    /// a page's app-bar buttons.
    /// </summary>
    public class ReceiverTvAppBarTests
    {
        [Fact]
        public async Task ADenonZonesPercentVolumeShowsAndSetsTheReceiversLevel()
        {
            int port = LanSourcesTests.FreePort();
            using var stop = new CancellationTokenSource();
            var device = Devices.DenonReceiver.RunAsync(port, stop.Token);
            var receiver = new Data.DMReceiver { Name = "Denon", URI = "http://127.0.0.1:" + port };
            receiver.Devices.Add(new Data.Device { Id = "1", Name = "Denon.Main", DisplayName = "Main Zone", Capabilities = "AudioVolume\rAudioVolumeDecibel" });
            await using (var run = AppRun.CreateProject(receiver))
            {
                await run.StartAsync();
                var service = run.CommService;

                // The main zone stands at -40 dB: 40 of the 98 dB above -80 dB is 40 %.
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Denon.Main.Volume") == "40%", 8000), "read: " + service.GetVariableValue("Denon.Main.Volume") + run.Screen);

                // 50 % is 49 dB above -80 dB: MV49, so the receiver stands at -31 dB.
                await service.SetVariableValueAsync("Denon.Main.Volume", "50", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Denon.Main.VolumeDecibel")?.StartsWith("-31") == true, 8000), "dB: " + service.GetVariableValue("Denon.Main.VolumeDecibel"));
                Assert.Equal("50%", service.GetVariableValue("Denon.Main.Volume"));
            }
            stop.Cancel();
            await device;
        }

        [Fact]
        public async Task PowerOnOfAWebOSTVThatIsOffSendsTheWakePacket()
        {
            // The wake packet goes to the preferences' address and port: here, to this test.
            using var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            Xamarin.Essentials.Preferences.Set("WakeOnLanAddress", "127.0.0.1");
            Xamarin.Essentials.Preferences.Set("WakeOnLanPort", ((IPEndPoint)listener.Client.LocalEndPoint).Port);
            // No TV answers on 127.0.0.1: it is off.
            var tv = new Data.WebOSTV { Name = "LG", HostName = "127.0.0.1", WiredMac = "a8:23:fe:00:00:01" };
            tv.Devices.Add(new Data.Device { Id = "1", Name = "LG.TV", DisplayName = "TV", Capabilities = "Switch" });
            await using var run = AppRun.CreateProject(tv);
            await run.StartAsync();

            var received = listener.ReceiveAsync();
            await run.CommService.SetVariableValueAsync("LG.TV.Switch", "On", true);
            await received.WaitAsync(TimeSpan.FromSeconds(5));
            var packet = received.Result.Buffer;
            Assert.Equal(102, packet.Length);
            Assert.Equal(Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(new byte[] { 0xa8, 0x23, 0xfe, 0, 0, 1 }, 16).SelectMany(x => x)), packet);
        }

        [Fact]
        public async Task TappingAPagesAppBarButtonRunsItsTrigger()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1.Lamp", DefaultValue = "On" });
            await using var run = AppRun.CreateProject(device);
            AppTests.WritePages(run, null, ("Lights", new Data.Label { Text = "{Binding Virtual1.Lamp}" }));
            var page = new Data.AlveMexContentPage
            {
                Title = "Lights",
                Content = new Data.Label { Text = "{Binding Virtual1.Lamp}" },
                PrimaryCommands = new ObservableCollection<Data.AppBarButton>
                {
                    new Data.AppBarButton { Text = "All off", Icon = "Power", Triggers = new List<Data.TriggerBase> { new Data.EventTrigger { Event = "Clicked", Actions = new List<Data.ActionBase> { new Data.DataAction { Binding = "{Binding Virtual1.Lamp}", Value = "Off" } } } } },
                },
                SecondaryCommands = new ObservableCollection<Data.AppBarButton> { new Data.AppBarButton { Text = "About" } },
            };
            using (var stream = File.Create(Path.Combine(run.ProjectPath, "Pages", "Lights.xaml")))
                new XmlSerializer(typeof(Data.AlveMexContentPage)).Serialize(stream, page);
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => AlveMex.App.App.Current.DetailPage.CurrentPage?.Title) == "Lights"), "shown" + run.Screen);

            // The host's screen taps the tool bar item, as the phone's tool bar does.
            var loop = AppTests.OnLoop(run, () => (MainLoop)SynchronizationContext.Current);
            var output = new StringWriter();
            new ConsoleScreen(loop, new StringReader("tap All off\nshow\n"), output).Run(Task.CompletedTask);

            Assert.True("Off" == run.CommService.GetVariableValue("Virtual1.Lamp"), output + run.Screen);
            Assert.Equal(ToolbarItemOrder.Secondary, AppTests.OnLoop(run, () => AlveMex.App.App.Current.DetailPage.CurrentPage.ToolbarItems.Single(x => x.Text == "About").Order));
        }
    }
}
