using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AlveMex.App.Pages;
using Xamarin.Forms;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// Device-account sign-in: a source that needs it asks through the app at the start.
    /// </summary>
    public class AuthorizationTests
    {
        [Fact]
        public async Task OAuthSourceAsksAtStartAndSignsInWithTheEnteredCode()
        {
            // The source's account service on a free port of 127.0.0.1: it trades a code for tokens.
            int port = LanSourcesTests.FreePort();
            using var service = new HttpListener();
            service.Prefixes.Add($"http://127.0.0.1:{port}/");
            service.Start();
            string tokenRequest = null;
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var context = await service.GetContextAsync();
                        bool token = context.Request.Url.AbsolutePath == "/oauth2/access_token";
                        if (token)
                            tokenRequest = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                        await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(token ? "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}" : "[]"));
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            });

            // A new name each run: tokens an earlier run kept for the name would skip the sign-in.
            var source = new Data.LightifyClient { Name = "Lightify" + Guid.NewGuid().ToString("N"), URI = $"http://127.0.0.1:{port}" };
            await using var run = AppRun.CreateProject(source);
            var started = run.StartAsync();

            // On the host's platform (Android) the app shows the source's code page; the user enters the code.
            OAuthCodePage page = null;
            Assert.True(await AppRun.Until(() => (page = AlveMex.App.App.Current?.DetailPage?.CurrentPage as OAuthCodePage) != null), "sign-in page" + run.Screen);
            run.OnMainLoop(() =>
            {
                var views = ((StackLayout)((ScrollView)page.Content).Content).Children;
                views.OfType<Entry>().Single().Text = "c1";
                views.OfType<Button>().Single().SendClicked();
            });
            await started;

            Assert.Contains("code=c1", tokenRequest);
            Assert.False(run.CommService.GetSources().OfType<AlveMex.Communication.LightifyClient>().Single().RequiresAuthorization());
        }
    }
}
