using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// A setting a source learns is saved in Devices.xml, Add Device of a DIRECTV box
    /// adds its receiver, and a switch the user sets writes the variable its IsChecked is bound to.
    /// </summary>
    public class SavedSettingsAndSyncTests
    {
        /// <summary>
        /// A webOS TV on its port 3000 that accepts the pairing and gives the client key "k1".
        /// </summary>
        private static async Task PairTv(HttpListenerContext context)
        {
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var buffer = new byte[8192];
            while (socket.State == WebSocketState.Open)
            {
                var received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (received.MessageType == WebSocketMessageType.Close)
                    break;
                var message = JObject.Parse(Encoding.UTF8.GetString(buffer, 0, received.Count));
                if ((string)message["type"] == "register")
                {
                    var answer = new JObject { ["type"] = "registered", ["id"] = message["id"], ["payload"] = new JObject { ["client-key"] = "k1" } };
                    await socket.SendAsync(Encoding.UTF8.GetBytes(answer.ToString()), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
        }

        [Fact]
        public async Task TheClientKeyATvGivesAtPairingIsSavedInDevicesXml()
        {
            using var tv = AddSourceTests.Listen(3000, PairTv);
            await using var run = AppRun.CreateProject(new Data.WebOSTV { Name = "TV", HostName = "127.0.0.1" });
            string devicesFile = Path.Combine(run.ProjectPath, Data.Devices.FileName);
            Assert.DoesNotContain("k1", File.ReadAllText(devicesFile));
            await run.StartAsync();

            Assert.True(await AppRun.Until(() => AppRun.ReadFile(devicesFile).Contains("ClientKey=\"k1\""), 8000), AppRun.ReadFile(devicesFile) + run.Screen);
        }

        [Fact]
        public async Task AddDeviceOfADirectvBoxAddsItsReceiverWhichShowsWhatItIsTunedTo()
        {
            // The box's HTTP interface is on its fixed port 8080.
            using var box = AddSourceTests.Listen(8080, async context =>
            {
                string answer = context.Request.Url.AbsolutePath == "/tv/getTuned"
                    ? "{\"callsign\":\"KTVU\",\"major\":2,\"title\":\"News\",\"status\":{\"code\":200,\"msg\":\"OK.\"}}"
                    : "{\"status\":{\"code\":200,\"msg\":\"OK.\"}}";
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer));
                context.Response.Close();
            });
            await using var run = AppRun.CreateProject();
            await run.StartAsync();

            await AddSourceTests.AddWithEditor(run, new Data.Directv { DefaultRoom = "127.0.0.1" });

            var added = Assert.Single(run.CommService.GetSources().OfType<AlveMex.Communication.Directv>());
            var receiver = Assert.Single(added.Data.Devices);
            Assert.Equal("127.0.0.1", receiver.Id);
            Assert.Contains("<Directv", File.ReadAllText(Path.Combine(run.ProjectPath, Data.Devices.FileName)));
            Assert.True(await AppRun.Until(() => run.CommService.GetVariableValue(receiver.Name + ".TvChannel.Name") == "KTVU", 8000), "channel" + run.Screen);
        }

        [Fact]
        public async Task ASwitchSetByTheUserWritesTheVariableItsIsCheckedIsBoundTo()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1.Fan", DefaultValue = "false" });
            await using var run = AppRun.CreateProject(device);
            AppTests.WritePages(run, null, ("Controls", new Data.ToggleSwitch { IsChecked = "{Binding Virtual1.Fan}" }));
            await run.StartAsync();
            Page Shown() => AlveMex.App.App.Current.DetailPage.CurrentPage;
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown()?.Title) == "Controls"), "shown" + run.Screen);

            // As the phone's renderer when the user switches it on, then off.
            void Toggle(bool on) => run.OnMainLoop(() => ((IElementController)AppTests.Views(Shown()).OfType<ExtendedSwitch>().Single()).SetValueFromRenderer(Switch.IsToggledProperty, on));
            Toggle(true);
            Assert.True(await AppRun.Until(() => run.CommService.GetVariableValue("Virtual1.Fan") == "true"), "on" + run.Screen);
            Toggle(false);
            Assert.True(await AppRun.Until(() => run.CommService.GetVariableValue("Virtual1.Fan") == "false"), "off" + run.Screen);
        }
    }
}
