extern alias StandIns;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using Data = AlveMex.Data;
using Devices = StandIns::AlveMex.Devices;

namespace AlveMex.Tests
{
    /// <summary>Lightify, Zipato, and the Sonos music services that reach a vendor host (Spotify, YouTube Music, Sonos Radio).</summary>
    public partial class CloudTests
    {
        /// <summary>
        /// The sign-in page a user opens in a browser (the address the host prints): fetched through the stand-in, whose
        /// answer is the redirect back to the app with the code the user types.
        /// </summary>
        private static async Task<string> CodeFromSignInPage(CloudRun cloud, string url)
        {
            string proxy = Regex.Match(cloud.CloudOutput, @"cloud proxy on (\S+)").Groups[1].Value;
            var ca = X509Certificate2.CreateFromPem(File.ReadAllText(Regex.Match(cloud.CloudOutput, @"ca certificate: (\S+)").Groups[1].Value));
            using var handler = new HttpClientHandler { Proxy = new WebProxy(proxy), AllowAutoRedirect = false };
            handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
            {
                chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                chain.ChainPolicy.CustomTrustStore.Add(ca);
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return chain.Build(certificate);
            };
            using var client = new HttpClient(handler);
            using var response = await client.GetAsync(url);
            return Regex.Match(response.Headers.Location.Query, "code=([^&]+)").Groups[1].Value;
        }

        [Fact]
        public async Task LightifyTakesTheCodeTypedListsItsLightsAndSwitchesOne()
        {
            var project = Project(new[] { "DeskLamp.Switch", "DeskLamp.Level" }, "Desk on", "DeskLamp.Switch", "On");
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // The code page asks for the code of the sign-in page it opened; a wrong one is refused by the token endpoint.
            cloud.Type("menu", "tap Settings", "tap \"Add Device\"", "tap \"Osram Lightify\"", "tap Save", "OK");
            Assert.True(await cloud.HostSays("Open https://na.lightify-api.com/oauth2/authorize?"), cloud.HostOutput);
            cloud.Type("set 4 code-wrong", "tap OK");
            Assert.True(await cloud.HostSays("Toast: Response status code does not indicate success: 400 (BadRequest)."), cloud.HostOutput);
            Assert.True(await cloud.HostSays("Alert: Unauthorized"), cloud.HostOutput);
            int mark = cloud.Mark;
            cloud.Type("OK", "tap \"Osram Lightify\"", "tap Save", "OK");
            Assert.True(await cloud.HostSays("Open https://", from: mark), cloud.HostOutput);
            string url = Regex.Match(cloud.HostOutput.Substring(mark), @"Open (\S+)").Groups[1].Value;
            cloud.Type("set 4 " + await CodeFromSignInPage(cloud, url), "tap OK");
            Assert.True(await CloudRun.Saved(project.ProjectPath, "Name=\"DeskLamp\""), cloud.CloudOutput);

            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Off\""), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"40%\"", cloud.HostOutput);
            cloud.Type("tap \"Desk on\"");
            Assert.True(await cloud.CloudSays("PATCH https://na.lightify-api.com/v4/devices/84182600000a0001 -> 200 84182600000a0001 {\"onOff\":\"on\"}"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"On\""), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }

        [Fact]
        public async Task ZipatoAsksForItsAccountAtItsStartReadsItsBoxAndSwitchesALamp()
        {
            // The box and its endpoints as Add Device saves them.
            var zipato = new Data.ZipatoClient { Name = "Zipato", SerialNumber = "ZB0000A1B2C3", Version = Data.ZipatoVersion.V3 };
            zipato.Devices.Add(new Data.Device { Id = "e-lamp", Name = "LivingRoomLamp", Capabilities = "Switch" });
            zipato.Devices.Add(new Data.Device { Id = "e-sensor", Name = "HallSensor", Capabilities = "TemperatureMeasurement" });
            var project = Project(new[] { "LivingRoomLamp.Switch", "HallSensor.Temperature" }, "Lamp on", "LivingRoomLamp.Switch", "On", zipato);
            await using var cloud = await CloudRun.StartAsync(project.ProjectPath);

            // The host reads its first line once the project's start (here waiting for the sign-in page) ends or 30 s passed.
            cloud.Type("show");
            Assert.True(await cloud.HostSays("CredentialsPage \"Zipato\"", 45000), cloud.HostOutput);
            cloud.Type("set 5 alvemex@example.com", "set 7 wrong", "tap Save");
            Assert.True(await cloud.HostSays("Alert: Wrong username or password"), cloud.HostOutput);
            cloud.Type("OK", "set 7 secret", "tap Save");
            Assert.True(await cloud.CloudSays("GET https://my3.zipato.com/zipato-web/v2/attributes/full -> 200"), cloud.CloudOutput);

            cloud.Type("menu", "tap Lights");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"Off\""), cloud.HostOutput);
            Assert.Contains("ExtendedLabel \"21.5°\"", cloud.HostOutput);
            cloud.Type("tap \"Lamp on\"");
            Assert.True(await cloud.CloudSays("-> 200 Living Room Lamp STATE=true"), cloud.CloudOutput);
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"On\""), cloud.HostOutput);
            Directory.Delete(project.ProjectPath, true);
        }

        /// <summary>
        /// A Sonos player (stubs/Devices sonos, its SSDP port in the host's preferences), a page "Player" with its volume and
        /// a page "Music" with its transport URI and a media browser of its music services, run through the cloud stand-in.
        /// </summary>
        private static async Task BrowseOnSonos(Func<CloudRun, Task> browse)
        {
            int ssdpPort = LanSourcesTests.FreePort();
            var sonos = new Data.Sonos { Name = "Sonos" };
            sonos.Variables.Add(new Data.SonosVariable { Name = "Sonos.Uri", Id = Devices.SonosPlayer.Udn, Attribute = Data.SonosAttribute.av_transport_uri });
            sonos.Variables.Add(new Data.SonosVariable { Name = "Sonos.Volume", Id = Devices.SonosPlayer.Udn, Attribute = Data.SonosAttribute.volume });
            var project = AppRun.CreateProject(sonos);
            AppTests.WritePages(project, null, ("Player", new Data.Label { Text = "{Binding Sonos.Volume}" }),
                ("Music", new Data.StackPanel { Items = new List<Data.BaseControl1> { new Data.Label { Text = "{Binding Sonos.Uri}" }, new Data.MediaBrowser { Renderer = "Living Room" } } }));
            await using (var cloud = await CloudRun.StartAsync(project.ProjectPath, device: $"sonos {LanSourcesTests.FreePort()} {ssdpPort}",
                preferences: $"{{\"SsdpPort\": \"{ssdpPort}\", \"SsdpAddress\": \"127.0.0.1\"}}"))
            {
                // The browser finds its renderer by the room name, known once the player is connected (its volume shown).
                cloud.Type("menu", "tap Player");
                Assert.True(await cloud.ShowsAsync("ExtendedLabel \"20"), cloud.HostOutput);
                cloud.Type("menu", "tap Music");
                await browse(cloud);
            }
            Directory.Delete(project.ProjectPath, true);
        }

        /// <summary>Chooses the media browser's entry (once it is listed) until the stand-in got the request it leads to.</summary>
        private static async Task Choose(CloudRun cloud, string entry, string request)
        {
            for (int i = 0; i < 15 && !cloud.CloudOutput.Contains(request); i++)
            {
                cloud.Type($"set \"3\" \"{entry}\"");
                await cloud.CloudSays(request, 1000);
            }
            Assert.True(cloud.CloudOutput.Contains(request), cloud.CloudOutput + cloud.HostOutput);
        }

        [Fact]
        public async Task SonosRadioListsItsViewsAndAStationPlaysOnThePlayer() => await BrowseOnSonos(async cloud =>
        {
            await Choose(cloud, "Sonos Radio", "GET https://sali.sonos.radio/browse/v1 -> 200");
            await Choose(cloud, "Sonos Stations", "POST https://sali.sonos.radio/smapi -> 200 getMetadata view:stations");
            cloud.Type("set \"3\" \"Hit Radio\"");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"x-sonosapi-stream:station%3Ahits?sid=303&sn=3\""), cloud.HostOutput);
        });

        [Fact]
        public async Task YouTubeMusicTakesATokenForItsAccountsKeyAndATrackPlaysOnThePlayer() => await BrowseOnSonos(async cloud =>
        {
            await Choose(cloud, "YouTube Music", "POST https://music.googleapis.com/v1:sendRequest -> 200 getMetadata root");
            Assert.Contains("POST https://music.googleapis.com/v1:sendRequest -> 200 token given", cloud.CloudOutput);
            await Choose(cloud, "Your Likes", "-> 200 getMetadata FEmusic_liked");
            cloud.Type("set \"3\" \"Blue Hour\"");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"x-sonos-youtube music:yt%3Atrack%3Aa1?sid=284&sn=2\""), cloud.HostOutput);
        });

        /// <summary>
        /// The household's Spotify account has no SpotifyMusic source yet: browsing it makes one, which signs in on
        /// Spotify's page, and the service's requests carry that account.
        /// </summary>
        [Fact]
        public async Task SpotifyOnASonosPlayerSignsInItsSpotifySourceAndBrowsesWithItsAccount() => await BrowseOnSonos(async cloud =>
        {
            cloud.Type("set \"3\" \"Spotify\"");
            Assert.True(await cloud.CloudSays("POST https://spotify-v5.ws.sonos.com/smapi -> 200 getMetadata root for alvemex"), cloud.CloudOutput);
            Assert.Contains("GET https://api.spotify.com/v1/me -> 200", cloud.CloudOutput);
            await Choose(cloud, "Morning Mix", "getMetadata spotify:playlist:0001 for alvemex");
            cloud.Type("set \"3\" \"Open Road\"");
            Assert.True(await cloud.ShowsAsync("ExtendedLabel \"x-sonos-spotify:spotify%3Atrack%3A0002?sid=12&sn=1\""), cloud.HostOutput);
        });
    }
}
