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
            AppTests.WritePages(project, null, ("Player", player), ("Stations", new Data.MediaBrowser { Renderer = "Living Room", ItemsSource = "Living Room.236.2" }));
            int ssdpPort = LanSourcesTests.FreePort();
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath, device: $"sonos {LanSourcesTests.FreePort()} {ssdpPort}", preferences: $"{{\"SsdpPort\": \"{ssdpPort}\"}}");

            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Morning Light\""), cloud.HostOutput);
            cloud.Type("menu", "tap Stations");
            // The stations come from Pandora's Sonos service; the one chosen plays on the player.
            Assert.True(await cloud.CloudSays("POST https://tuner.pandora.com/services/sonos/smapi -> 200"), cloud.CloudOutput);
            Assert.True(await AppRun.Until(() =>
            {
                cloud.Type("set \"1\" \"Jazz Radio\"");
                return AppRun.Until(() => cloud.DeviceOutput.Contains("CurrentURI=x-sonosapi-radio:3914377363925265?sid=236&sn=2"), 1000).Result;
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
    }
}
