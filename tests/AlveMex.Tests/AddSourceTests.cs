using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using AlveMex.App.Pages;
using AlveMex.Communication;
using Xamarin.Forms;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// Add Device (the add-source flow of the settings page) and the camera a media element shows.
    /// </summary>
    public class AddSourceTests
    {
        /// <summary>
        /// Answers each request on 127.0.0.1 at the port with the handler, each in its own task (a
        /// websocket stays with its handler).
        /// </summary>
        internal static HttpListener Listen(int port, Func<HttpListenerContext, Task> handle)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var context = await listener.GetContextAsync();
                        _ = handle(context);
                    }
                }
                catch (Exception)
                {
                }
            });
            return listener;
        }

        /// <summary>
        /// A Hubitat hub's Maker API app 1 on a free port of 127.0.0.1: 401 without the token "t1",
        /// else one lamp.
        /// </summary>
        private static HttpListener StartHub(out int port)
        {
            port = LanSourcesTests.FreePort();
            return Listen(port, async context =>
            {
                bool allowed = context.Request.QueryString["access_token"] == "t1";
                context.Response.StatusCode = allowed ? 200 : 401;
                string answer = !allowed ? "{\"error\":true}"
                    : context.Request.Url.AbsolutePath.EndsWith("/all") ? "[{\"id\":\"1\",\"label\":\"Lamp\",\"capabilities\":[\"Switch\"]}]" : "[]";
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer));
                context.Response.Close();
            });
        }

        /// <summary>
        /// Add Device with the source's settings already entered: the source editor opens and is
        /// saved.
        /// </summary>
        internal static async Task AddWithEditor(AppRun run, Data.ISourceInfo source)
        {
            Task adding = null;
            run.OnMainLoop(() => adding = new AddDevicePage(null).AutomaticallyAddDevices(source));
            ObjectEditorPage editor = null;
            Assert.True(await AppRun.Until(() => (editor = AlveMex.App.App.Current.DetailPage.Navigation.ModalStack.Concat(AlveMex.App.App.Current.DetailPage.Navigation.NavigationStack)
                .OfType<ObjectEditorPage>().LastOrDefault()) != null), "source editor" + run.Screen);
            run.OnMainLoop(() => ((IMenuItemController)editor.ToolbarItems.Single(t => t.Text == "Save")).Activate());
            await adding.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private static Task AddHub(AppRun run, int port, string token) =>
            AddWithEditor(run, new Data.HubitatHub { Host = "127.0.0.1:" + port, AppId = "1", AccessToken = token });

        [Fact]
        public async Task AFailingHubSavesNothingAndShowsItsErrorAndAddingAHubAgainReplacesIt()
        {
            using var hub = StartHub(out int port);
            await using var run = AppRun.CreateProject(new Data.VirtualDevice { Name = "Virtual" });
            await run.StartAsync();
            string devicesFile = Path.Combine(run.ProjectPath, Data.Devices.FileName);
            string before = File.ReadAllText(devicesFile);

            // The hub refuses an empty token: its error is what the page shows, and nothing is added.
            var error = await Assert.ThrowsAnyAsync<Exception>(() => AddHub(run, port, ""));
            Assert.Contains("401", error.Message);
            Assert.Equal(before, File.ReadAllText(devicesFile));
            Assert.Empty(run.CommService.GetSources().OfType<HubitatHub>());

            // With the token the hub is added with its lamp; the same hub added again replaces it.
            await AddHub(run, port, "t1");
            await AddHub(run, port, "t1");
            var added = Assert.Single(run.CommService.GetSources().OfType<HubitatHub>());
            Assert.Equal("Hubitat", added.Name);
            Assert.Equal("Lamp", Assert.Single(added.Data.Devices).Name);
            Assert.Single(XDocument.Load(devicesFile).Descendants("HubitatHub"));
        }

        /// <summary>
        /// An existing hub whose save fails (the hub refuses its token) runs again when its editor is then
        /// cancelled.
        /// </summary>
        [Fact]
        public async Task AHubWhoseSaveFailsRunsAgainWhenItsEditorIsCancelled()
        {
            using var listener = StartHub(out int port);
            var data = new Data.HubitatHub { Name = "Hubitat", Host = "127.0.0.1:" + port, AppId = "1", AccessToken = "wrong" };
            await using var run = AppRun.CreateProject(data);
            await run.StartAsync();
            var hub = Assert.Single(run.CommService.GetSources().OfType<HubitatHub>());
            Assert.True(await AppRun.Until(() => hub.IsRunning), "running at start");

            run.OnMainLoop(() => run.Manager.ShowEditor(new ExistingSourceEditor(hub), new Data.EditorOptions()));
            ObjectEditorPage editor = null;
            Assert.True(await AppRun.Until(() => (editor = AlveMex.App.App.Current.DetailPage.Navigation.ModalStack.Concat(AlveMex.App.App.Current.DetailPage.Navigation.NavigationStack)
                .OfType<ObjectEditorPage>().LastOrDefault()) != null), "source editor" + run.Screen);
            run.OnMainLoop(() => ((IMenuItemController)editor.ToolbarItems.Single(t => t.Text == "Save")).Activate());
            Assert.True(await AppRun.Until(() => run.Screen.Contains("401"), 10000), "the refused save" + run.Screen);
            Assert.False(hub.IsRunning);

            run.OnMainLoop(() => editor.Cancel());
            Assert.True(await AppRun.Until(() => hub.IsRunning), "running after the cancel" + run.Screen);
        }

        /// <summary>
        /// A hub's illuminance sensor gets the hub's attribute name "illuminance" under a Turkish culture too,
        /// whose lowercase of "I" is a dotless i.
        /// </summary>
        [Fact]
        public async Task AHubsIlluminanceAttributeIsNamedAsTheHubNamesItUnderATurkishCulture()
        {
            var data = new Data.HubitatHub { Host = "127.0.0.1:" + LanSourcesTests.FreePort(), AppId = "1", AccessToken = "t1" };
            data.Devices.Add(new Data.Device { Id = "4", Name = "Hall", DisplayName = "Hall", Capabilities = "IlluminanceMeasurement" });
            await using var run = AppRun.CreateProject(data);
            await run.StartAsync();
            var hub = Assert.Single(run.CommService.GetSources().OfType<HubitatHub>());

            Data.BaseDeviceVariable[] variables = null;
            run.OnMainLoop(() =>
            {
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
                try { variables = hub.CreateDeviceObjectVariables().ToArray(); }
                finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            });
            var illuminance = variables.OfType<Data.HubitatVariable>().Single(v => v.Capability == "IlluminanceMeasurement");
            Assert.Equal("illuminance", illuminance.Attribute);
        }

        /// <summary>
        /// The start page's slider, bound to a dimmer's level before Add Device adds the hub (`stubs/Devices
        /// hubitat`), shows the hub's level and follows a change made at the hub.
        /// </summary>
        [Fact]
        public async Task ASliderBuiltBeforeAddDeviceShowsTheAddedDimmersLevelAndFollowsIt()
        {
            int port = LanSourcesTests.FreePort();
            var project = AppRun.CreateProject();
            AppTests.WritePages(project, null, ("Lights", new Data.StackPanel { Items = new List<Data.BaseControl1>
            {
                new Data.Label { Text = "{Binding Lamp.Level}" },
                new Data.Slider { Minimum = "0", Maximum = "100", Value = "{Binding Lamp.Level}" },
            } }));
            await using (var cloud = await CloudRun.StartAsync(project.ProjectPath, device: $"hubitat {port}"))
            {
                Assert.True(await cloud.ShowsAsync("ExtendedSlider = 0"), cloud.HostOutput);
                cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Hubitat", $"set 5 127.0.0.1:{port}", "set 7 1", "set 9 alvemex", "tap Save");
                Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Lamp\""), cloud.HostOutput);
                cloud.Type("menu", "tap Lights");
                Assert.True(await cloud.ShowsAsync("ExtendedSlider = 100"), cloud.HostOutput);

                using var http = new HttpClient();
                await http.GetStringAsync($"http://127.0.0.1:{port}/apps/api/1/devices/1/setLevel/45?access_token=alvemex");
                Assert.True(await cloud.ShowsAsync("ExtendedSlider = 45"), cloud.HostOutput);
            }
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task AMediaElementsNameIsAProjectFileAUrlOrTheSnapshotOfANonCameraVariable()
        {
            var device = new Data.VirtualDevice { Name = "Virtual" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Text", DefaultValue = "x" });
            await using var run = AppRun.CreateProject(device);
            await run.StartAsync();
            var service = run.CommService;

            // A name that is no URL is a media file of the project.
            Assert.Same(LocalMediaFile.Current, service.GetUrlConnection("Videos/door.mp4", null, IPCameraCodec.FFmpeg));
            // A URL keeps the element's codec, also under a virtual variable; under any other variable
            // that is no camera (here a system variable) it is a snapshot.
            var stream = Assert.IsType<CameraConnection>(service.GetUrlConnection("http://127.0.0.1/cam", "Virtual.Text", IPCameraCodec.MJPEG));
            Assert.Equal(IPCameraCodec.MJPEG, stream.Codec);
            var snapshot = Assert.IsType<CameraConnection>(service.GetUrlConnection("http://127.0.0.1/cam", "App.Version", IPCameraCodec.MJPEG));
            Assert.Equal(IPCameraCodec.JPEG, snapshot.Codec);
        }
    }
}
