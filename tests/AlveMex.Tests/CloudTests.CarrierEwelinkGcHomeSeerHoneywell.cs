using System.IO;
using System.Threading.Tasks;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>Carrier, eWeLink, HomeSeer's remote access, Total Connect Comfort and Lyric.</summary>
    public partial class CloudTests
    {
        /// <summary>The user and password page: a wrong password shows the vendor's error, then the right one is saved.</summary>
        static async Task SignInOnCredentialsPage(CloudRun cloud, string error)
        {
            Assert.True(await cloud.ShowsAsync("CredentialsPage"), cloud.HostOutput);
            cloud.Type("set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: " + error), cloud.HostOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
        }

        [Fact]
        public async Task CarrierSignsInListsItsZonesAndHoldsANewSetpoint()
        {
            var project = Project(new[] { "LivingRoom.Temperature", "LivingRoom.HeatingSetpoint" }, "Warmer", "LivingRoom.HeatingSetpoint", "72");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"Bryant Evolution Connex\"", "set 5 alvemex@example.com", "tap Save");
            await SignInOnCredentialsPage(cloud, "Invalid username or password");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"LivingRoom\""), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Bedroom\""));

            await PageFollowsCommand(cloud, "70°", "68", "Warmer", "config/zones/1 {\"htsp\":72.0,\"hold\":\"on\"}", "72");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task TotalConnectComfortSignsInListsItsThermostatsAndSetsAHeatSetpoint()
        {
            var project = Project(new[] { "Downstairs.Temperature", "Downstairs.HeatingSetpoint" }, "Warmer", "Downstairs.HeatingSetpoint", "70");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Honeywell", "2", "tap Save");
            await SignInOnCredentialsPage(cloud, "Invalid username or password");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Upstairs\""), cloud.CloudOutput);

            await PageFollowsCommand(cloud, "71", "68", "Warmer", "111 thermostat {\"heatSetpoint\":{\"value\":70.0,\"status\":\"Temporary\"}}", "70");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task TotalConnectComfortThermostatSignsInAtTheStartAndSetsItsFan()
        {
            var source = new Data.HoneywellTccThermostat { Name = "Hall", DeviceID = "112" };
            source.Variables.Add(new Data.HoneywellTccThermostatVariable { Name = "Hall.Temperature", Attribute = Data.HoneywellTccThermostatAttribute.indoor_temperature });
            source.Variables.Add(new Data.HoneywellTccThermostatVariable { Name = "Hall.Fan", Attribute = Data.HoneywellTccThermostatAttribute.fan_mode });
            var project = Project(new[] { "Hall.Temperature", "Hall.Fan" }, "Fan on", "Hall.Fan", "On", source);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // The host reads its first line once the start is done, which waits for this sign-in, or after 30 s.
            Assert.True(await cloud.ShowsAsync("CredentialsPage \"Honeywell TCC Thermostat\"", 45000), cloud.HostOutput);
            cloud.Type("set 5 alvemex@example.com", "set 7 secret", "tap Save");
            Assert.True(await cloud.CloudSays("GET https://tccna.honeywell.com/WebApi/api/locations -> 200"), cloud.CloudOutput);

            await PageFollowsCommand(cloud, "69", "Auto\"", "Fan on", "112 fan {\"mode\":\"On\"}", "On\"");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task TotalConnectComfortIntlSignsInListsItsZonesAndHoldsASetpoint()
        {
            var project = Project(new[] { "Living.Temperature", "Living.HeatingSetpoint" }, "Warmer", "Living.HeatingSetpoint", "22.5");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Honeywell", "3", "tap Save");
            await SignInOnCredentialsPage(cloud, "Invalid username or password");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"HotWater\""), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Living\""));

            await PageFollowsCommand(cloud, "20.5", "21", "Warmer", "temperatureZone 3432521 {\"HeatSetpointValue\":22.5,\"SetpointMode\":\"PermanentOverride\"", "22.5");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task LyricSignsInOnItsPageListsItsThermostatAndSetsAHeatSetpoint()
        {
            var project = Project(new[] { "Hallway.Temperature", "Hallway.HeatingSetpoint" }, "Warmer", "Hallway.HeatingSetpoint", "71");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Honeywell", "1");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Hallway\""), cloud.CloudOutput);

            await PageFollowsCommand(cloud, "70", "68", "Warmer", "LCC-00D02DB6B5C1 {\"mode\":\"Heat\",\"autoChangeoverActive\":false,\"heatSetpoint\":71.0,", "71");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task EwelinkSignsInInItsRegionListsItsSwitchesAndSwitchesOne()
        {
            var project = Project(new[] { "HallLamp.Switch", "Kitchen2.Switch" }, "Hall on", "HallLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap eWeLink", "set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Wrong account or password"), cloud.HostOutput);
            // The account is in another region than the default: the sign-in is sent again there.
            Assert.True(await cloud.CloudSays("POST https://us-apia.coolkit.cc/v2/user/login -> 200 error 10004"), cloud.CloudOutput);
            cloud.Type("OK", "tap eWeLink", "set 5 alvemex@example.com", "set 7 secret", "tap Save");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Kitchen2\""), cloud.CloudOutput);
            Assert.Contains("Name=\"HallLamp\"", AppRun.ReadFile(Path.Combine(project.ProjectPath, "Devices.xml")));

            // Both are off: "On" shows only after the command.
            await PageFollowsCommand(cloud, "Off\"", "Off\"", "Hall on", "POST https://eu-apia.coolkit.cc/v2/device/thing/status -> 200 1000a1b2c3 {\"switch\":\"on\"}", "On\"");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task HomeSeerThroughMyHSShowsItsDevicesAndSetsOne()
        {
            // Without a host name the source goes through MyHS; its devices are variables of their own.
            var source = new Data.HomeSeerClient { Name = "HomeSeer", Username = "alvemex@example.com", Password = "secret", EnableMyHS = true, RefreshRate = 1000 };
            source.Variables.Add(new Data.HomeSeerVariable { Name = "HomeSeer.Lamp", Identifier = 101, Attribute = "label" });
            source.Variables.Add(new Data.HomeSeerVariable { Name = "HomeSeer.Temperature", Identifier = 102, Attribute = "label" });
            source.Variables.Add(new Data.HomeSeerVariable { Name = "HomeSeer.LampValue", Identifier = 101, Attribute = "value" });
            var project = Project(new[] { "HomeSeer.Lamp", "HomeSeer.Temperature" }, "Lamp on", "HomeSeer.LampValue", "100", source);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            await PageFollowsCommand(cloud, "Off\"", "21.5 C\"", "Lamp on", "GET https://connected2.homeseer.com/JSON -> 200 controldevicebyvalue ref 101 value 100", "On\"");

            // Add Device offers it with the same entries; a wrong password is refused there.
            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap HomeSeer", "set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: HomeSeer: error, invalid user or password"), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }
    }
}
