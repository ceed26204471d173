using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    public partial class CloudTests
    {
        /// <summary>Waits until Add Device lists its kinds again (after a failed add).</summary>
        static Task<bool> BackAtAddDevice(CloudRun cloud) => cloud.ShowsAsync("AddDevicePage");

        /// <summary>The page "Lights" shows the two whole values, follows the command, and the project goes.</summary>
        static async Task PageFollowsCommand(CloudRun cloud, AppRun project, string first, string second, string button, string command, string after)
        {
            await PageFollowsCommand(cloud, first + "\"", second + "\"", button, command, after + "\"");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task HubitatCloudTakesTheAppsTokenListsTheHubsDevicesAndSwitchesOne()
        {
            var project = Project(new[] { "Porch.Switch", "Porch.Level" }, "Porch on", "Porch.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // No host name and cloud access on: the hub is reached at cloud.hubitat.com by its hub id.
            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Hubitat", "set 7 27", "set 9 wrong", "set 11 a1b2c3d4", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Response status code does not indicate success: 401 (Unauthorized)."), cloud.HostOutput);
            cloud.Type("OK");
            Assert.True(await BackAtAddDevice(cloud), cloud.HostOutput);
            cloud.Type("tap Hubitat", "set 7 27", "set 9 secret", "set 11 a1b2c3d4", "tap Save");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Porch\""), cloud.CloudOutput);

            await PageFollowsCommand(cloud, project, "Off", "40%", "Porch on", "GET https://cloud.hubitat.com/api/a1b2c3d4/apps/27/devices/11/on -> 200", "On");
        }

        [Fact]
        public async Task HueDiscoveryNamesTheBridgeWhoseLinkButtonGivesAUsernameItsLightsAreListedAndOneIsSwitched()
        {
            var project = Project(new[] { "HallLight.Switch", "HallLight.Level" }, "Hall on", "HallLight.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // The bridge the discovery names is the cloud mode itself (127.0.0.1:<its port>), which the app asks directly.
            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"Philips Hue\"");
            Assert.True(await cloud.HostSays("Alert: Please press the link button on the bridge & then click OK."), cloud.HostOutput);
            Assert.True(await cloud.CloudSays("GET https://discovery.meethue.com/ -> 200"), cloud.CloudOutput);
            cloud.Type("OK");
            Assert.True(await cloud.CloudSays("POST http://127.0.0.1/api -> 200 linked alvemex#any"), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"LivingRoom\""), cloud.CloudOutput);

            await PageFollowsCommand(cloud, project, "Off", "50%", "Hall on", "/lights/1/state -> 200 Hall Light {\"on\":true}", "On");
        }

        [Fact]
        public async Task InsteonSignsInListsTheAccountsDevicesAndPollsACommandUntilItSucceeded()
        {
            var project = Project(new[] { "KitchenDimmer.Switch", "UpstairsThermostat.Temperature" }, "Kitchen on", "KitchenDimmer.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Insteon", "tap Save");
            Assert.True(await cloud.ShowsAsync("CredentialsPage"), cloud.HostOutput);
            cloud.Type("set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Invalid username or password"), cloud.HostOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"UpstairsThermostat\""), cloud.CloudOutput);

            await PageFollowsCommand(cloud, project, "70°", "Off", "Kitchen on", "device 301 on -> {\"level\":100}", "On");
        }

        [Fact]
        public async Task KasaSignsInListsTheBulbAndTheStripsOutletsAndSwitchesTheBulbThroughItsAppServer()
        {
            var project = Project(new[] { "ReadingLamp.Switch", "ReadingLamp.Level" }, "Lamp off", "ReadingLamp.Switch", "Off");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"Kasa Smart\"", "set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Incorrect email or password"), cloud.HostOutput);
            cloud.Type("OK");
            Assert.True(await BackAtAddDevice(cloud), cloud.HostOutput);
            cloud.Type("tap \"Kasa Smart\"", "set 5 alvemex@example.com", "set 7 secret", "tap Save");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"DeskStrip2\""), cloud.CloudOutput);

            await PageFollowsCommand(cloud, project, "On", "60%", "Lamp off", "POST https://use1-wap.tplinkcloud.com/ -> 200 Reading Lamp light_state {\"on_off\":0}", "Off");
        }

        [Fact]
        public async Task NestSignsInWithTheVerificationCodeReadsThermostatAndSensorAndSetsTheHeatingSetpoint()
        {
            // Nest is not offered by Add Device: the project holds the source with its devices, and the start asks for the sign-in.
            var nest = new Data.NestClient { Name = "Nest" };
            nest.Devices.Add(new Data.Device { Id = "device.09AA01AC1713045T", Name = "Hallway", Capabilities = "TemperatureMeasurement\nThermostatMode\nThermostatHeatingSetpoint" });
            nest.Devices.Add(new Data.Device { Id = "kryptonite.18B4300000A1", Name = "Bedroom", Capabilities = "TemperatureMeasurement\nBattery" });
            var project = Project(new[] { "Hallway.HeatingSetpoint", "Bedroom.Temperature" }, "Heat to 22", "Hallway.HeatingSetpoint", "22", nest);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Verification Code\"", 45000), cloud.HostOutput);
            cloud.Type("set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Incorrect email or password."), cloud.HostOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Enter the verification code sent to (•••) •••-••42, then save again."), cloud.HostOutput);
            string code = Regex.Match(cloud.CloudOutput, @"nest verification code for \S+: (\d+)").Groups[1].Value;
            cloud.Type("OK", "set 9 " + code, "tap Save");
            Assert.True(await cloud.CloudSays("POST https://home.nest.com/api/0.1/user/5100123/app_launch -> 200"), cloud.CloudOutput);

            await PageFollowsCommand(cloud, project, "21°", "18.5°", "Heat to 22", "POST https://frontdoor.transport.home.nest.com/v5/put -> 200 shared.09AA01AC1713045T {\"target_change_pending\":true,\"target_temperature\":22", "22°");
            // The put's answer is not read back into the thermostat as a whole object.
            Assert.DoesNotContain("Toast:", cloud.HostOutput);
        }

        [Fact]
        public async Task NetatmoSignsInOnItsPageListsThermostatsAndStationAndSetsARoomsSetpoint()
        {
            var project = Project(new[] { "LivingRoom.Temperature", "Garden.Temperature", "LivingRoom.HeatingSetpoint" }, "Living 23", "LivingRoom.HeatingSetpoint", "23");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Netatmo");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"LivingRoom\""), cloud.CloudOutput);

            await PageFollowsCommand(cloud, project, "20.5°", "7.4°", "Living 23", "GET https://api.netatmo.com/api/setroomthermpoint -> 200 Living Room manual 23", "23°");
        }
    }
}
