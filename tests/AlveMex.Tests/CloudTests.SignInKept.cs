using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace AlveMex.Tests
{
    public partial class CloudTests
    {
        [Fact]
        public async Task WinkSignedInOnceIsNotAskedAgainAtTheNextStart()
        {
            var project = Project(new[] { "DeskLamp.Switch", "DeskLamp.Level" }, "Desk on", "DeskLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);
            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap Wink", "tap Save", "set 5 alvemex@example.com", "set 7 secret", "tap Save");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"DeskLamp\""), cloud.HostOutput + cloud.CloudOutput);

            // The next start on the same app data reads the devices with the token kept in its settings.
            await cloud.RestartHostAsync();
            int mark = cloud.Mark;
            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"50%", 45000), cloud.HostOutput);
            Assert.DoesNotContain("CredentialsPage", cloud.HostOutput.Substring(mark));
            Assert.Single(Regex.Matches(cloud.CloudOutput, "POST https://api.wink.com/oauth2/token"));
            Directory.Delete(project.ProjectPath, true);
        }
    }
}
