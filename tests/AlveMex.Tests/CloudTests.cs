using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// Each cloud kind run from the README's start against `stubs/Devices cloud`: its sign-in as the app asks
    /// for it, its devices listed, a page bound to its variables, one command. One file a group of kinds.
    /// </summary>
    public partial class CloudTests
    {
        /// <summary>A page "Lights" with labels bound to the variables and a button that sets one to a value.</summary>
        internal static AppRun Project(string[] labels, string button, string variable, string value, params Data.BaseDeviceSource[] sources)
        {
            var run = AppRun.CreateProject(sources);
            var panel = new Data.StackPanel { Items = new List<Data.BaseControl1>() };
            foreach (var label in labels)
                panel.Items.Add(new Data.Label { Text = "{Binding " + label + "}" });
            panel.Items.Add(new Data.Button
            {
                Text = button,
                Triggers = new List<Data.TriggerBase> { new Data.EventTrigger { Event = "Clicked", Actions = new List<Data.ActionBase> { new Data.DataAction { Binding = "{Binding " + variable + "}", Value = value } } } },
            });
            AppTests.WritePages(run, null, ("Lights", panel));
            return run;
        }

        /// <summary>
        /// The page "Lights" shows two values from the stand-in (labels that begin with the texts; end a text with a quote
        /// for the whole label); its button's command reaches the stand-in (it prints <paramref name="command"/>) and the
        /// page shows the value that follows.
        /// </summary>
        internal static async Task PageFollowsCommand(CloudRun cloud, string first, string second, string button, string command, string after)
        {
            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"" + first), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"" + second, cloud.HostOutput);
            cloud.Type("tap \"" + button + "\"");
            Assert.True(await cloud.CloudSays(command), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"" + after), cloud.HostOutput);
        }

        [Fact]
        public async Task LifxSignsInWithItsTokenListsItsLightsAndSwitchesOne()
        {
            var project = Project(new[] { "DeskLamp.Switch", "DeskLamp.Level" }, "Desk on", "DeskLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap LIFX", "set 5 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Invalid token"), cloud.HostOutput);
            cloud.Type("OK", "set 5 secret", "tap Save");
            Assert.True(await cloud.CloudSays("GET https://api.lifx.com/v1/scenes -> 200"), cloud.CloudOutput);
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"DeskLamp\""));

            await PageFollowsCommand(cloud, "Off\"", "50%\"", "Desk on", "id:d073d5000001 {\"power\":\"on\"}", "On\"");
            Directory.Delete(project.ProjectPath, true);
        }
    }
}
