using System.IO;
using System.Threading.Tasks;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>Carrier, eWeLink, Global Caché's IR database, HomeSeer's remote access, Total Connect Comfort and Lyric.</summary>
    public partial class CloudTests
    {
        [Fact]
        public async Task CarrierSignsInListsItsZonesAndHoldsANewSetpoint()
        {
            var project = Project(new[] { "LivingRoom.Temperature", "LivingRoom.HeatingSetpoint" }, "Warmer", "LivingRoom.HeatingSetpoint", "70");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"Bryant Evolution Connex\"", "set 5 alvemex@example.com", "tap Save");
            Assert.True(await cloud.ShowsAsync("CredentialsPage"), cloud.HostOutput);
            cloud.Type("set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Invalid username or password"), cloud.HostOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"LivingRoom\""), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"Bedroom\""));

            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"68"), cloud.HostOutput);
            cloud.Type("tap Warmer");
            Assert.True(await cloud.CloudSays("config/zones/1 {\"htsp\":70.0,\"hold\":\"on\"}"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"70"), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }
    }
}
