using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    public partial class CloudTests
    {
        [Fact]
        public async Task AlexaSignsInAtTheStartAndSendsAVoiceCommandWhoseSpokenAnswerIsPlayed()
        {
            // On the phone an Alexa source's devices (its voice commands) come with the project; the id is the command.
            var source = new Data.AlexaVoiceService { Name = "Alexa" };
            source.Devices.Add(new Data.Device { Id = "what time is it", Name = "Time", DisplayName = "what time is it", Capabilities = "Scene" });
            var project = Project(new[] { "Time.Scene" }, "Ask", "Time.Scene", "", source);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("browse");
            Assert.True(await cloud.CloudSays("POST https://api.amazon.com/auth/o2/token -> 200", 45000), cloud.CloudOutput);
            cloud.Type("menu", "tap Lights", "tap Ask");
            // The command's text is spoken into a WAV (80 ms a letter: 1.2 s), sent with the Recognize event, and the Speak audio played.
            Assert.True(await cloud.CloudSays("POST https://avs-alexa-na.amazon.com/v20160207/events -> 200 Recognize: 38444 bytes of audio (1.2 s) -> Speak"), cloud.CloudOutput);
            var played = Regex.Match(cloud.CloudOutput, "-> Speak \".*\" \\((\\d+) bytes\\)").Groups[1].Value;
            Assert.True(await cloud.HostSays("Audio played: " + played + " bytes"), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task ArloSignsInAtTheStartHearsItsEventStreamAndTurnsTheCameraOff()
        {
            var source = new Data.ArloClient { Name = "Arlo" };
            source.Devices.Add(new Data.Device { Id = "4R0SD17BA1B2C", Name = "HomeBase", DisplayName = "Home Base", Capabilities = "Alarm" });
            source.Devices.Add(new Data.Device { Id = "5A5178S0A1B2C", Name = "FrontYard", DisplayName = "Front Yard", Capabilities = "Battery\rMotionSensor\rSoundSensor\rSwitch" });
            var project = Project(new[] { "FrontYard.Switch", "FrontYard.Battery" }, "Camera off", "FrontYard.Switch", "Off", source);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: The username or password is incorrect.", 45000), cloud.HostOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
            // The first pass asks the base station for its cameras, modes and siren; the answers come on the stream.
            Assert.True(await cloud.CloudSays("GET https://arlo.netgear.com/hmsweb/client/subscribe -> 200"), cloud.CloudOutput);

            await PageFollowsCommand(cloud, "76%\"", "On\"", "Camera off", "cameras/5A5178S0A1B2C {\"privacyActive\":true}", "Off\"");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task EcobeeSignsInOnItsPageListsItsThermostatAndSetsItsMode()
        {
            var project = Project(new[] { "Hallway.ThermostatMode", "Hallway.Temperature" }, "Cool", "Hallway.ThermostatMode", "Cool");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // The sign-in page's web view loads the authorize page, which sends it back with a code.
            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"ecobee Thermostat\"");
            Assert.True(await cloud.CloudSays("GET https://api.ecobee.com/1/thermostat -> 200"), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Hallway\""));

            await PageFollowsCommand(cloud, "Heat\"", "71.2°\"", "Cool", "{\"hvacMode\":\"cool\"}", "Cool\"");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task AugustSignsInWithTheCodeTextedToItsPhoneListsItsLocksAndUnlocksOne()
        {
            var project = Project(new[] { "FrontDoor.Lock", "FrontDoor.Battery" }, "Unlock", "FrontDoor.Lock", "Unlocked");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath, "+15555550100");

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"August Home\"", "tap Save", "set 5 +15555550100", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Invalid phone number or password"), cloud.HostOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Enter the verification code sent to +15555550100, then save again."), cloud.HostOutput);
            string code = Regex.Match(cloud.CloudOutput, "verification code (\\d+) sent").Groups[1].Value;
            cloud.Type("OK", "set 9 " + code, "tap Save");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"FrontDoor\""));

            await PageFollowsCommand(cloud, "Locked\"", "87%\"", "Unlock", "-> 200 Front Door unlocked", "Unlocked\"");
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task MyQSignsInOnItsPageListsItsDoorAndLampAndOpensTheDoor()
        {
            var project = Project(new[] { "GarageDoor.Door", "PorchLight.Switch" }, "Open", "GarageDoor.Door", "Open");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap myQ");
            Assert.True(await cloud.CloudSays("/Devices -> 200"), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"PorchLight\""));

            await PageFollowsCommand(cloud, "Closed\"", "Off\"", "Open", "-> 202 Garage Door open", "Opening\"");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Open\"", 30000), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task AssureLinkAsksForItsSignInAtTheStartAndSwitchesItsLamp()
        {
            var source = new Data.AssureLinkClient { Name = "AssureLink" };
            source.Devices.Add(new Data.Device { Id = "CG08123456AB", Name = "GarageDoor", DisplayName = "Garage Door", Capabilities = "DoorControl" });
            source.Devices.Add(new Data.Device { Id = "LM08987654CD", Name = "PorchLight", DisplayName = "Porch Light", Capabilities = "Switch" });
            var project = Project(new[] { "GarageDoor.Door", "PorchLight.Switch" }, "Light on", "PorchLight.Switch", "On", source);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // The host reads its input once the start is done (it waits for the sign-in up to 30 s).
            cloud.Type("browse");
            Assert.True(await cloud.CloudSays("/Devices -> 200", 45000), cloud.CloudOutput);
            await PageFollowsCommand(cloud, "Closed\"", "Off\"", "Light on", "-> 202 Porch Light on", "On\"");
            Directory.Delete(project.ProjectPath, true);
        }
    }
}
