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

            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"76%\""), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"On\"", cloud.HostOutput);
            cloud.Type("tap \"Camera off\"");
            Assert.True(await cloud.CloudSays("cameras/5A5178S0A1B2C {\"privacyActive\":true}"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Off\""), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task EcobeeSignsInOnItsPageListsItsThermostatAndSetsItsMode()
        {
            var project = Project(new[] { "Hallway.ThermostatMode", "Hallway.Temperature" }, "Cool", "Hallway.ThermostatMode", "Cool");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"ecobee Thermostat\"", "browse http://oauth-redirect.example/oauth/ecobee?code=wrong");
            Assert.True(await cloud.HostSays("Toast: Invalid username or password"), cloud.HostOutput);
            cloud.Type("tap \"ecobee Thermostat\"", "browse");
            Assert.True(await cloud.CloudSays("GET https://api.ecobee.com/1/thermostat -> 200"), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Hallway\""));

            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Heat\""), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"71.2°\"", cloud.HostOutput);
            cloud.Type("tap Cool");
            Assert.True(await cloud.CloudSays("{\"hvacMode\":\"cool\"}"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Cool\""), cloud.HostOutput);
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

            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Locked\""), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"87%\"", cloud.HostOutput);
            cloud.Type("tap Unlock");
            Assert.True(await cloud.CloudSays("-> 200 Front Door unlocked"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Unlocked\""), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task MyQSignsInOnItsPageListsItsDoorAndLampAndOpensTheDoor()
        {
            var project = Project(new[] { "GarageDoor.Door", "PorchLight.Switch" }, "Open", "GarageDoor.Door", "Open");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap myQ", "browse com.myqops://ios?code=wrong");
            Assert.True(await cloud.HostSays("Toast: Response status code does not indicate success: 400 (BadRequest)."), cloud.HostOutput);
            cloud.Type("tap myQ", "browse");
            Assert.True(await cloud.CloudSays("/Devices -> 200"), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"PorchLight\""));

            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Closed\""), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"Off\"", cloud.HostOutput);
            cloud.Type("tap Open");
            Assert.True(await cloud.CloudSays("-> 202 Garage Door open"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Opening\""), cloud.HostOutput);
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
            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Closed\""), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"Off\"", cloud.HostOutput);
            cloud.Type("tap \"Light on\"");
            Assert.True(await cloud.CloudSays("-> 202 Porch Light on"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"On\""), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }
    }
}
