extern alias StandIns;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using Data = AlveMex.Data;
using Devices = StandIns::AlveMex.Devices;

namespace AlveMex.Tests
{
    public partial class CloudTests
    {
        [Fact]
        public async Task PandoraSignsInWhenATrackOfTheSonosPandoraServiceIsLikedAndSendsTheFeedback()
        {
            var sonos = new Data.Sonos { Name = "Sonos" };
            sonos.Variables.Add(new Data.SonosVariable { Name = "Living.Track", Id = Devices.SonosPlayer.Udn, Attribute = Data.SonosAttribute.player_track });
            sonos.Variables.Add(new Data.SonosVariable { Name = "Living.Source", Id = Devices.SonosPlayer.Udn, Attribute = Data.SonosAttribute.player_source });
            sonos.Variables.Add(new Data.SonosVariable { Name = "Living.Feedback", Id = Devices.SonosPlayer.Udn, Attribute = Data.SonosAttribute.player_feedback });
            var project = AppRun.CreateProject(sonos);
            var player = new Data.StackPanel { Items = new List<Data.BaseControl1> { new Data.Label { Text = "{Binding Living.Track}" }, new Data.Label { Text = "{Binding Living.Source}" }, new Data.Label { Text = "{Binding Living.Feedback}" } } };
            player.Items.Add(new Data.Button
            {
                Text = "Like",
                Triggers = new List<Data.TriggerBase> { new Data.EventTrigger { Event = "Clicked", Actions = new List<Data.ActionBase> { new Data.DataAction { Binding = "{Binding Living.Feedback}", Value = "like" } } } },
            });
            // The player's Pandora service (236) of its account 2, browsed on the player "Living Room" once it is found.
            AppTests.WritePages(project, null, ("Player", player), ("Stations", new Data.MediaBrowser { Renderer = "Living Room", ItemsSource = "Living Room.236.4" }));
            int ssdpPort = LanSourcesTests.FreePort();
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath, device: $"sonos {LanSourcesTests.FreePort()} {ssdpPort}", preferences: $"{{\"SsdpPort\": \"{ssdpPort}\"}}");

            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Morning Light\""), cloud.HostOutput);
            cloud.Type("menu", "tap Stations");
            // The stations come from Pandora's Sonos service; the one chosen plays on the player.
            Assert.True(await cloud.CloudSays("POST https://tuner.pandora.com/services/sonos/smapi -> 200"), cloud.CloudOutput);
            Assert.True(await AppRun.Until(() =>
            {
                cloud.Type("set \"1\" \"Jazz Radio\"");
                return AppRun.Until(() => cloud.DeviceOutput.Contains("CurrentURI=x-sonosapi-radio:3914377363925265?sid=236&sn=4"), 1000).Result;
            }, 10000), cloud.HostOutput + cloud.DeviceOutput);
            cloud.Type("menu", "tap Player");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Pandora\""), cloud.HostOutput);

            // The first feedback asks for the Pandora sign-in of the player's account.
            cloud.Type("tap Like");
            Assert.True(await cloud.ShowsAsync("CredentialsPage \"Pandora (Pandora)\""), cloud.HostOutput);
            cloud.Type("set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Wrong user credentials."), cloud.HostOutput + cloud.CloudOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
            Assert.True(await cloud.CloudSays("love 3914377363925265 3914377363925265-1"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"like\""), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }
            [Fact]
        public async Task SmartThingsHubSignsInWithItsTokenListsItsDevicesAndSwitchesOne()
        {
            var project = Project(new[] { "DeskLamp.Switch", "DeskLamp.Level" }, "Desk on", "DeskLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);
            // The token is an entry of the new source: a wrong one ends Add Device with the API's error.
            await SignsIn(cloud, new[] { "menu", "tap Settings", "tap \"Add Device\"", "tap SmartThings", "set 5 wrong", "tap Save" }, "Alert: Invalid access token",
                new[] { "OK", "tap SmartThings", "set 5 secret", "tap Save" }, "GET https://api.smartthings.com/v1/scenes -> 200");
            await ShowsAndCommands(cloud, project, "DeskLamp", "Off", "50%", "Desk on", "d-light switch.on", "On");
        }

        [Fact]
        public async Task SmartThingsClientSignsInOnTheAuthorizePageAndSwitchesALightAtItsEndpoint()
        {
            var smartApp = new Data.SmartThingsClient { Name = "SmartApp", OAuthClientID = "YOUR_CLIENT_ID", OAuthClientSecret = "YOUR_CLIENT_SECRET" };
            smartApp.Variables.Add(new Data.SmartThingsVariable { Name = "Lamp.Switch", Category = Data.SmartThingsCategory.device, DeviceID = "d-light", Capability = "switch", Attribute = "switch" });
            smartApp.Variables.Add(new Data.SmartThingsVariable { Name = "Lamp.Level", Category = Data.SmartThingsCategory.device, DeviceID = "d-light", Capability = "switchLevel", Attribute = "level" });
            var project = Project(new[] { "Lamp.Switch", "Lamp.Level" }, "Lamp on", "Lamp.Switch", "on", smartApp);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // The sign-in page is shown at the start; its web view loads the authorize page, which sends it back with a code.
            Assert.True(await cloud.CloudSays("GET https://graph.api.smartthings.com/api/smartapps/endpoints -> 200", 45000), cloud.HostOutput + cloud.CloudOutput);
            cloud.Type("tap \"Lamp on\"");
            Assert.True(await cloud.CloudSays("/api/smartapps/installations/app-1/devices/d-light/commands -> 200 d-light switch.on"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"50\""), cloud.HostOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"on\""), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task WinkSignsInWithItsPasswordListsItsDevicesAndSwitchesOne()
        {
            var project = Project(new[] { "DeskLamp.Switch", "DeskLamp.Level" }, "Desk on", "DeskLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);
            await SignsIn(cloud, new[] { "menu", "tap Settings", "tap \"Add Device\"", "tap Wink", "tap Save", "set 5 alvemex@example.com", "set 7 wrong", "tap Save" },
                "Alert: Response status code does not indicate success: 400 (BadRequest).", new[] { "OK", "set 7 secret", "tap Save" }, "GET https://api.wink.com/users/me/scenes -> 200");
            await ShowsAndCommands(cloud, project, "DeskLamp", "Off", "50%", "Desk on", "/light_bulbs/101/desired_state {\"powered\":true}", "On");
        }

        [Fact]
        public async Task TuyaSignsInWithItsAccountListsItsDevicesAndSwitchesOne()
        {
            var project = Project(new[] { "DeskLamp.Switch", "DeskLamp.Level" }, "Desk on", "DeskLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);
            // The token names the EU region, where the devices are then asked for.
            await SignsIn(cloud, new[] { "menu", "tap Settings", "tap \"Add Device\"", "tap Tuya", "set 5 alvemex@example.com", "set 7 wrong", "tap Save" },
                "Alert: Get accesstoken failed. Username or password error!", new[] { "OK", "tap Tuya", "set 5 alvemex@example.com", "set 7 secret", "tap Save" },
                "POST https://px1.tuyaeu.com/homeassistant/skill -> 200");
            await ShowsAndCommands(cloud, project, "DeskLamp", "Off", "50%", "Desk on", "tuya-light-1 turnOnOff 1", "On");
        }

        [Fact]
        public async Task NexiaSignsInWithItsActivationCodeListsItsThermostatAndSetsItsHeat()
        {
            var project = Project(new[] { "MainFloor.Temperature", "MainFloor.HeatingSetpoint" }, "Heat 70", "MainFloor.HeatingSetpoint", "70");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);
            await SignsIn(cloud, new[] { "menu", "tap Settings", "tap \"Add Device\"", "tap Nexia", "tap Save", "set 5 wrong", "tap Save" }, "Alert: Invalid activation code",
                new[] { "OK", "set 5 secret", "tap Save" }, "GET https://www.mynexia.com/mobile/houses/2581 -> 200");
            await ShowsAndCommands(cloud, project, "MainFloor", "71", "68", "Heat 70", "/mobile/xxl_zones/83/setpoints/heat \"70\"", "70");
        }

        [Fact]
        public async Task VeraFindsItsControllerThroughRemoteAccessListsItsDevicesAndSwitchesOneThroughTheRelay()
        {
            var project = Project(new[] { "DeskLamp.Switch", "DeskLamp.Level" }, "Desk on", "DeskLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);
            // A wrong password: the UI7 sign-in answers 404, the app ignores a locator's failure and so finds no controller.
            await SignsIn(cloud, new[] { "menu", "tap Settings", "tap \"Add Device\"", "tap Vera", "set 5 alvemex@example.com", "set 7 wrong", "tap Save" },
                "Alert: No controller was found for this account.", new[] { "OK", "set 7 secret", "tap Save" },
                "GET https://vera-us-oem-device11.mios.com/device/device/device/45001234 -> 200");
            await ShowsAndCommands(cloud, project, "DeskLamp", "Off", "50%", "Desk on", "device 3 status=1", "On");
        }

        /// <summary>The sign-in typed wrong (the alert it shows) and then right (the request that lists the devices).</summary>
        static async Task SignsIn(CloudRun cloud, string[] wrong, string alert, string[] right, string listed)
        {
            cloud.Type(wrong);
            Assert.True(await cloud.HostSays(alert), cloud.HostOutput);
            cloud.Type(right);
            Assert.True(await cloud.CloudSays(listed), cloud.CloudOutput);
        }

        /// <summary>
        /// The device saved; the page "Lights" shows its two values; the button's command reaches the stand-in (its note) and
        /// the page shows the value that follows.
        /// </summary>
        static async Task ShowsAndCommands(CloudRun cloud, AppRun project, string device, string first, string second, string button, string note, string after)
        {
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"" + device + "\""));
            await PageFollowsCommand(cloud, first, second, button, note, after);
            Directory.Delete(project.ProjectPath, true);
        }
    }
}
