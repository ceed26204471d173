extern alias StandIns;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.App.Views;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xunit;
using Data = AlveMex.Data;
using Devices = StandIns::AlveMex.Devices;

namespace AlveMex.Tests
{
    /// <summary>
    /// The receivers: a HEOS player's variables through the HEOS variable
    /// generator, and a Denon/Marantz zone's media browser (NetAudioSource), against the heos and
    /// denon modes of stubs/Devices run here.
    /// </summary>
    public class ReceiverSourcesTests
    {
        private static Page Shown => AlveMex.App.App.Current.MainPage.Detail.CurrentPage;

        [Fact]
        public async Task AHeosPlayersVariablesReadAndSetThePlayer()
        {
            using var stop = new CancellationTokenSource();
            // The source connects to port 1255 of its host.
            var speaker = Devices.HeosSpeaker.RunAsync(1255, stop.Token);
            try
            {
                var heos = new Data.HeosClient { Name = "Heos", HostName = "127.0.0.1" };
                heos.Devices.Add(new Data.Device { Id = "1", Name = "Heos.Living", DisplayName = "Living Room", Capabilities = "AudioMute\rAudioTrackData\rAudioVolume\rMediaControl\rMediaPlayback\rMediaPlaybackShuffle" });
                await using var run = AppRun.CreateProject(heos);
                await run.StartAsync();
                var service = run.CommService;

                Assert.True(await AppRun.Until(() => service.GetVariableValue("Heos.Living.AudioTrackData.Title") == "First Song", 8000), "title: " + service.GetVariableValue("Heos.Living.AudioTrackData.Title") + run.Screen);
                Assert.Equal(("20%", "Unmuted", "Stop", "Disabled"), (service.GetVariableValue("Heos.Living.Volume"), service.GetVariableValue("Heos.Living.Mute"),
                    service.GetVariableValue("Heos.Living.PlaybackStatus"), service.GetVariableValue("Heos.Living.PlaybackShuffle")));

                await service.SetVariableValueAsync("Heos.Living.Volume", "35", true);
                await service.SetVariableValueAsync("Heos.Living.Mute", "Muted", true);
                await service.SetVariableValueAsync("Heos.Living.MediaCommand", "Play", true);
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Heos.Living.PlaybackStatus") == "Play"), "playback: " + service.GetVariableValue("Heos.Living.PlaybackStatus"));
                Assert.Equal(("35%", "Muted"), (service.GetVariableValue("Heos.Living.Volume"), service.GetVariableValue("Heos.Living.Mute")));
            }
            finally
            {
                stop.Cancel();
                await speaker;
            }
        }

        private static async Task<(AppRun Run, MediaBrowserElement Browser)> StartDenon(int port)
        {
            var receiver = new Data.DMReceiver { Name = "Denon", URI = "http://127.0.0.1:" + port };
            receiver.Devices.Add(new Data.Device { Id = "1", Name = "Denon.Main", DisplayName = "Main Zone", Capabilities = "AudioTrackData\rMediaPlayback" });
            var run = AppRun.CreateProject(receiver);
            AppTests.WritePages(run, null, ("Receiver", new Data.MediaBrowser { Renderer = "Denon.1" }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Receiver"), "shown" + run.Screen);
            return (run, AppTests.OnLoop(run, () => AppTests.Views(Shown).OfType<MediaBrowserElement>().Single()));
        }

        private static bool Lists(AppRun run, MediaBrowserElement browser, string text) =>
            AppTests.OnLoop(run, () => browser.ItemsSource?.Any(i => i.Text == text) == true);

        /// <summary>
        /// As the platform's list reports a choice.
        /// </summary>
        private static void Choose(AppRun run, MediaBrowserElement browser, string text) =>
            run.OnMainLoop(() => ((IElementController)browser).SetValueFromRenderer(Selector.SelectedIndexProperty, browser.ItemsSource.FindIndex(i => i.Text == text)));

        [Fact]
        public async Task ADenonZonesMediaBrowserListsANetworkSourceAndPlaysTheEntryChosen()
        {
            int port = LanSourcesTests.FreePort();
            using var stop = new CancellationTokenSource();
            var device = Devices.DenonReceiver.RunAsync(port, stop.Token);
            var (run, browser) = await StartDenon(port);
            await using (run)
            {
                // The zone's inputs by the names given on the receiver; the unused one is left out.
                Assert.True(await AppRun.Until(() => Lists(run, browser, "Internet Radio"), 8000), "inputs" + run.Screen);
                Assert.False(Lists(run, browser, "Phono"));
                Choose(run, browser, "Internet Radio");

                // Nine stations, read from the receiver's list a page of seven lines at a time.
                Assert.True(await AppRun.Until(() => Lists(run, browser, "Soul Radio"), 10000), "stations" + run.Screen);
                Choose(run, browser, "Soul Radio");
                var service = run.CommService;
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Denon.Main.AudioTrackData.Title") == "Soul Radio", 8000), "playing: " + service.GetVariableValue("Denon.Main.AudioTrackData.Title") + run.Screen);
                Assert.Equal("Play", service.GetVariableValue("Denon.Main.PlaybackStatus"));
            }
            stop.Cancel();
            await device;
        }

        [Fact]
        public async Task ADenonFolderEntryOpensTheFoldersListOnTheReceiver()
        {
            int port = LanSourcesTests.FreePort();
            using var stop = new CancellationTokenSource();
            var device = Devices.DenonReceiver.RunAsync(port, stop.Token);
            var (run, browser) = await StartDenon(port);
            await using (run)
            {
                Assert.True(await AppRun.Until(() => Lists(run, browser, "Media Server"), 8000), "inputs" + run.Screen);
                Choose(run, browser, "Media Server");
                Assert.True(await AppRun.Until(() => Lists(run, browser, "Music"), 10000), "folder" + run.Screen);
                Choose(run, browser, "Music");
                Assert.True(await AppRun.Until(() => Lists(run, browser, "Second Song"), 10000), "songs" + run.Screen);
                Assert.Equal("Music", AppTests.OnLoop(run, () => browser.Title));
            }
            stop.Cancel();
            await device;
        }
    }
}
