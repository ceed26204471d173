extern alias StandIns;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using StandIns::AlveMex.Devices;
using Xamarin.Forms.Extended;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// LAN device jobs on the devices of stubs/Devices: KNX through a KNXnet/IP
    /// gateway, Google Cast found by mDNS, and an RTSP camera's frames reaching a video control.
    /// </summary>
    public class KnxCastTests
    {
        /// <summary>
        /// A device of stubs/Devices, running until disposed.
        /// </summary>
        private sealed class Running : IDisposable
        {
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();

            public Running(Func<CancellationToken, Task> device) => _ = device(_stop.Token);

            public void Dispose() => _stop.Cancel();
        }

        private static int FreePort(SocketType type)
        {
            using var socket = new Socket(AddressFamily.InterNetwork, type, type == SocketType.Dgram ? ProtocolType.Udp : ProtocolType.Tcp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }

        [Fact]
        public async Task KnxSourceReadsGroupValuesAndWritesEachInItsDatapointsLength()
        {
            int port = FreePort(SocketType.Dgram);
            // On the bus: a switch (a 6-bit value) and a thermometer (2 bytes, 21.5 °C).
            using var gateway = new Running(stop => KnxGateway.RunAsync(port, new[] { "1/1/1=0", "1/1/3=0x0C33" }, stop));
            var knx = new Data.KnxClient { Name = "Knx", ConnectMethod = Data.KnxConnectMethod.Tunneling, GatewayAddress = "127.0.0.1", GatewayPort = port, Timeout = 500 };
            knx.Variables.Add(new Data.KnxVariable { Name = "Knx.Lamp", DatapointType = "1.001", ReadAddress = "1/1/1", WriteAddress = "1/1/1" });
            knx.Variables.Add(new Data.KnxVariable { Name = "Knx.Temperature", DatapointType = "9.001", ReadAddress = "1/1/3", WriteAddress = "1/1/3" });
            knx.Variables.Add(new Data.KnxVariable { Name = "Knx.Missing", DatapointType = "1.001", ReadAddress = "1/1/9", WriteAddress = "1/1/9" });
            await using var run = AppRun.CreateProject(knx);
            await run.StartAsync();
            var service = run.CommService;

            // Each read address is asked in turn; nothing on the bus answers 1/1/9.
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Knx.Temperature") == "21.5", 8000), "temperature: " + service.GetVariableValue("Knx.Temperature") + run.Screen);
            Assert.Equal("0", service.GetVariableValue("Knx.Lamp"));
            Assert.True(await AppRun.Until(() => run.Screen.Contains("Failed to get status for 1/1/9")), run.Screen);

            // The switch travels in the 6 bits of the APCI, the only length its device takes; the
            // source asks for it again until the bus answers the value written.
            await service.SetVariableValueAsync("Knx.Lamp", "1", true);
            await service.SetVariableValueAsync("Knx.Temperature", "19", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Knx.Lamp") == "1", 8000), "lamp: " + service.GetVariableValue("Knx.Lamp"));
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Knx.Temperature") == "19", 8000), "temperature: " + service.GetVariableValue("Knx.Temperature"));
        }

        [Fact]
        public async Task GoogleCastSourceFindsItsDeviceByMdnsAndSetsTheVolume()
        {
            int port = FreePort(SocketType.Stream), mdnsPort = FreePort(SocketType.Dgram);
            using var device = new Running(stop => CastDevice.RunAsync(port, mdnsPort, stop));
            var cast = new Data.GoogleCast { Name = "Cast" };
            cast.Devices.Add(new Data.Device { Id = "cast-" + port, Name = "Cast.Tv", DisplayName = "TV", Capabilities = "AudioVolume\rAudioMute" });
            cast.Devices.Add(new Data.Device { Id = "cast-0", Name = "Cast.Gone", DisplayName = "Gone", Capabilities = "AudioVolume" });
            await using var run = AppRun.CreateProject(cast);
            Xamarin.Essentials.Preferences.Set("MdnsPort", mdnsPort);
            try
            {
                await run.StartAsync();
                var service = run.CommService;

                Assert.True(await AppRun.Until(() => service.GetVariableValue("Cast.Tv.Volume") == "50%", 8000), "volume: " + service.GetVariableValue("Cast.Tv.Volume") + run.Screen);
                Assert.Equal("Unmuted", service.GetVariableValue("Cast.Tv.Mute"));
                await service.SetVariableValueAsync("Cast.Tv.Volume", "25", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Cast.Tv.Volume") == "25%"), "volume: " + service.GetVariableValue("Cast.Tv.Volume"));

                // No device answers for the other id.
                var error = await Assert.ThrowsAnyAsync<Exception>(() => service.SetVariableValueAsync("Cast.Gone.Volume", "25", true));
                Assert.Equal("The Cast Host not been set", error.Message);
            }
            finally
            {
                Xamarin.Essentials.Preferences.Set("MdnsPort", null);
            }
        }

        [Fact]
        public async Task RtspCameraFramesReachTheVideoControlsSource()
        {
            int port = FreePort(SocketType.Stream);
            using var camera = new Running(stop => RtspCamera.RunAsync(port, stop));
            await using var run = AppRun.CreateProject();
            File.WriteAllText(Path.Combine(run.ProjectPath, "Pages", "Home.xaml"),
                "<hr:ContentPage xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:hr=\"http://schemas.thealvemex.com/winfx/2015/xaml\" Title=\"Home\">" +
                $"<hr:MediaElement Source=\"rtsp://127.0.0.1:{port}/cam\" AutoPlay=\"True\" /></hr:ContentPage>");
            await run.StartAsync();

            // As a platform renderer: it plays the element's frame source when asked to refresh.
            MediaElement element = null;
            int frames = 0, iFrames = 0;
            Assert.True(await AppRun.Until(() =>
            {
                run.OnMainLoop(() => element = AlveMex.App.App.Current.MainPage.Detail.CurrentPage?.Descendants().OfType<MediaElement>().FirstOrDefault());
                return element?.Source is MediaFrameSource;
            }, 5000), "no RTSP source" + run.Screen);
            run.OnMainLoop(() =>
            {
                var source = (MediaFrameSource)element.Source;
                source.FrameReceived += (sender, frame) =>
                {
                    Interlocked.Increment(ref frames);
                    if (frame is H264IFrame)
                        Interlocked.Increment(ref iFrames);
                };
                element.RefreshRequested += (sender, e) => source.Play();
                element.OnRendererLoaded();
            });
            Assert.True(await AppRun.Until(() => iFrames >= 1 && frames >= 5, 5000), $"frames {frames}, I-frames {iFrames}" + run.Screen);
            Assert.Equal(VideoCodec.H264, ((MediaFrameSource)element.Source).VideoCodec);
        }
    }
}
