using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.App;
using AlveMex.App.Pages;
using AlveMex.App.Views;
using AlveMex.HeadlessHost;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// The app's screens: the controls of a page, the media browser, groups, a source's
    /// editor, the background image, the opening of a project; each on a project the app opens as
    /// the host opens it.
    /// </summary>
    public class AppScreensTests
    {
        private static Page Shown => AlveMex.App.App.Current.MainPage.Detail.CurrentPage;

        private static T Single<T>(AppRun run) => AppTests.OnLoop(run, () => AppTests.Views(Shown).OfType<T>().Single());

        /// <summary>
        /// Types the lines on a screen of the host, as a user does once the page is shown.
        /// </summary>
        private static string Type(AppRun run, string lines)
        {
            var loop = AppTests.OnLoop(run, () => (MainLoop)SynchronizationContext.Current);
            var output = new StringWriter();
            new ConsoleScreen(loop, new StringReader(lines), output).Run(Task.CompletedTask);
            return output.ToString();
        }

        private static Data.VirtualDevice Virtual(params (string Name, string Value)[] variables)
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            foreach (var variable in variables)
                device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1." + variable.Name, DefaultValue = variable.Value });
            return device;
        }

        [Fact]
        public async Task TheImageButtonColorWheelTemperaturePickerAndSelectorsActOnTheirVariables()
        {
            await using var run = AppRun.CreateProject(Virtual(("Power", "Off"), ("Color", "#FF0000"), ("Kelvin", "2700"), ("Mode", "heat")));
            var items = new List<Data.ListItem> { new Data.ComboBoxItem { Value = "off", Text = "Off" }, new Data.ComboBoxItem { Value = "heat", Text = "Heat" } };
            AppTests.WritePages(run, null, ("Controls", new Data.StackPanel
            {
                Items = new List<Data.BaseControl1>
                {
                    new Data.ImageButton { Triggers = new List<Data.TriggerBase> { new Data.EventTrigger { Event = "Clicked", Actions = new List<Data.ActionBase> { new Data.DataAction { Binding = "{Binding Virtual1.Power}", Value = "On" } } } } },
                    new Data.ColorWheel { Color = "{Binding Virtual1.Color}" },
                    new Data.ColorTemperaturePicker { ColorTemperature = "{Binding Virtual1.Kelvin}" },
                    new Data.ComboBox { SelectedValue = "{Binding Virtual1.Mode}", Items = items },
                    new Data.ComboBox { SelectedValue = "off", Items = items },
                },
            }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Controls"), "shown" + run.Screen);

            // The variables' values are shown, and each selector shows its starting choice.
            var wheel = Single<Xamarin.Forms.Extended.ColorWheel>(run);
            var picker = Single<Xamarin.Forms.Extended.ColorTemperaturePicker>(run);
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => wheel.Color == Color.FromHex("#FF0000") && picker.Temperature == 2700)), "wheel and picker");
            Assert.Equal(new[] { 1, 0 }, AppTests.OnLoop(run, () => AppTests.Views(Shown).OfType<Xamarin.Forms.Extended.ComboBox>().Select(c => c.SelectedIndex).ToArray()));

            // As their renderers report a user's choice.
            run.OnMainLoop(() =>
            {
                Single<ExtendedImageButton>(run).SendClicked();
                ((IElementController)wheel).SetValueFromRenderer(Xamarin.Forms.Extended.ColorPicker.ColorProperty, Color.FromHex("#00FF00"));
                wheel.SendColorChangedByRenderer();
                ((IElementController)picker).SetValueFromRenderer(Xamarin.Forms.Extended.ColorTemperaturePicker.TemperatureProperty, 4000);
                picker.SendTemperatureChangedByRenderer();
            });
            var service = run.CommService;
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual1.Kelvin") == "4000"), "kelvin: " + service.GetVariableValue("Virtual1.Kelvin"));
            Assert.Equal(("On", "#00FF00"), (service.GetVariableValue("Virtual1.Power"), service.GetVariableValue("Virtual1.Color")));
        }

        [Fact]
        public async Task AMediaBrowserFindsItsServerByNameAndPlaysOnItsRendererAWebBrowserRefreshes()
        {
            await using var run = AppRun.CreateProject(new Data.UpnpMediaServer1 { Name = "Dlna1", UDN = "uuid:media-1" });
            AppTests.WritePages(run, null, ("Media", new Data.StackPanel
            {
                Items = new List<Data.BaseControl1>
                {
                    new Data.MediaBrowser { ItemsSource = "Dlna1", Renderer = "Player" },
                    new Data.MediaElement { Name = "Player" },
                    new Data.WebBrowser { Html = "<p>Now</p>", AutoRefresh = "True", AutoRefreshInterval = "1000" },
                },
            }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Media"), "shown" + run.Screen);

            // The server named as text (device objects are on) and the page's player as renderer.
            var handler = Single<MediaBrowserElement>(run).Handler;
            Assert.Equal("Dlna1", handler.Server?.Name);
            Assert.Same(Single<MediaElementContentView>(run), (handler.Renderer as MediaElementController)?.View);

            // The web browser loads its page again each second.
            var web = Single<WebView>(run);
            var source = AppTests.OnLoop(run, () => web.Source);
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => web.Source) != source), "reloaded");
        }

        [Fact]
        public async Task AGroupIsAddedWithADeviceWhoseTileOpensItsDetails()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            device.Devices.Add(new Data.Device { Id = "Lamp", Name = "Virtual1.LampDevice", DisplayName = "Desk Lamp", TileTemplate = "LampTile.xaml", DetailsTemplate = "Details.xaml" });
            var groups = new Data.Groups();
            groups.Collections.Add(new Data.GroupCollection { Name = "Rooms", Groups = new Data.ExtendedObservableCollection<Data.Group>() });
            await using var run = AppRun.CreateProject(device);
            AppTests.WritePages(run, groups, ("Details", new Data.Label { Text = "Lamp details" }));
            // The tile's root is named "Tile"; its click opens the device's details.
            File.WriteAllText(Path.Combine(run.ProjectPath, "Pages", "LampTile.xaml"),
                "<hr:Tile xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:hr=\"http://schemas.thealvemex.com/winfx/2015/xaml\" x:Name=\"Tile\">" +
                "<hr:Tile.Triggers><hr:EventTrigger Event=\"Clicked\"><hr:EventTrigger.Actions><hr:MethodAction TargetName=\"Tile\" Method=\"OpenDetails\" /></hr:EventTrigger.Actions></hr:EventTrigger></hr:Tile.Triggers>" +
                "<hr:Label Text=\"Lamp tile\" /></hr:Tile>");

            // On the collection page '+' asks the group's name; on the group page '+' lists the devices.
            await run.StartAsync(new StringReader("tap Add\nBedroom\ntap Bedroom\ntap Add\ntap Desk Lamp\ntap OK\ntap Lamp tile\n"));

            Assert.True("Details" == AppTests.OnLoop(run, () => Shown?.Title), "shown: " + AppTests.OnLoop(run, () => Shown?.Title) + run.Screen);
            var group = Data.Groups.Current.Collections.Single().Groups.Single();
            Assert.Equal(("Bedroom", "Virtual1.LampDevice"), (group.DisplayName, group.Devices.Single().DeviceName));
            Assert.Contains("<Device>Virtual1.LampDevice</Device>", File.ReadAllText(Path.Combine(run.ProjectPath, Data.Groups.FileName)));
        }

        [Fact]
        public async Task ASourceThatAsksForItsSettingsIsRenamedInItsEditor()
        {
            // TuneIn has no variable generator and asks for its zip code at the start.
            await using var run = AppRun.CreateProject(new Data.TuneInRadio { Name = "TuneIn1", DisplayName = "Radio" });
            var starting = run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown is ObjectEditorPage)), "editor" + run.Screen);
            Type(run, "set \"Zip Code\" 10115\nset \"Display Name\" \"Kitchen Radio\"\ntap Save\n");
            await starting;

            string devices = Path.Combine(run.ProjectPath, Data.Devices.FileName);
            Assert.True(await AppRun.Until(() => AppRun.ReadFile(devices).Contains("DisplayName=\"Kitchen Radio\"")), AppRun.ReadFile(devices) + run.Screen);
            Assert.Contains("ZipCode=\"10115\"", AppRun.ReadFile(devices));
        }

        [Fact]
        public async Task TheBackgroundImageChosenInTheSettingsIsKept()
        {
            await using var run = AppRun.CreateProject();
            Directory.CreateDirectory(Path.Combine(run.ProjectPath, "Resources"));
            File.WriteAllBytes(Path.Combine(run.ProjectPath, "Resources", "Beach.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Home"), "shown" + run.Screen);

            Type(run, "menu\ntap Settings\ntap Background Image\ntap Beach\nSet As Background\n");

            string settings = Path.Combine(run.ProjectPath, Data.AppSettings.FileName);
            Assert.True(await AppRun.Until(() => File.Exists(settings) && AppRun.ReadFile(settings).Contains("<BackgroundImage>Beach.png</BackgroundImage>")), run.Screen);
            Task reload = null;
            run.OnMainLoop(() => reload = run.Manager.ReloadCurrentProject(false));
            await reload;
            Assert.Equal("Beach.png", run.Manager.CurrentBackgroundImage);
        }

        [Fact]
        public async Task ABusinessEditionProjectWithoutAnAccentColorOpens()
        {
            await using var run = AppRun.CreateProject();
            File.WriteAllText(Path.Combine(run.ProjectPath, Data.DesignerSettings.FileName), "<DesignerSettings><IsDarkBackground>true</IsDarkBackground></DesignerSettings>");
            AlveMex.Settings.AppSettings.BusinessEdition = true;
            try
            {
                await run.StartAsync();
                Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Home"), "shown: " + AppTests.OnLoop(run, () => Shown?.Title) + run.Screen);
                Assert.IsType<LoginPageBE>(AlveMex.App.App.Current.LoginPage);
            }
            finally
            {
                AlveMex.Settings.AppSettings.BusinessEdition = false;
            }
        }

        [Fact]
        public async Task AFileThatIsNoProjectArchiveLeavesTheProject()
        {
            await using var run = AppRun.CreateProject();
            await run.StartAsync();

            run.OnMainLoop(() => _ = run.Manager.LoadProject(() => Task.FromResult<Stream>(new MemoryStream(new byte[] { 1, 2, 3 })), false));

            Assert.True(await AppRun.Until(() => run.Screen.Contains("Alert:")), run.Screen);
            Assert.True(File.Exists(Path.Combine(run.ProjectPath, "Pages", "Home.xaml")));
        }
    }
}
