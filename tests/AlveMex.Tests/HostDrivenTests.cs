using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.App.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// Jobs the phone drives through its renderers, web view and intents, each done
    /// here as the platform does it and left to the app's own code.
    /// </summary>
    public class HostDrivenTests
    {
        private static Page Shown => AlveMex.App.App.Current.DetailPage.CurrentPage;

        private static Data.EventTrigger SetOn(string eventName, string variable, string value) =>
            new Data.EventTrigger { Event = eventName, Actions = new List<Data.ActionBase> { new Data.DataAction { Binding = "{Binding " + variable + "}", Value = value } } };

        [Fact]
        public async Task ASliderAndASwitchMovedByTheUserWriteTheirVariablesAndFireTheirTriggers()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            foreach (var name in new[] { "Level", "Moved", "Fan" })
                device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1." + name });
            await using var run = AppRun.CreateProject(device);
            AppTests.WritePages(run, null, ("Controls", new Data.StackPanel
            {
                Items = new List<Data.BaseControl1>
                {
                    new Data.Slider { Minimum = "0", Maximum = "100", Value = "{Binding Virtual1.Level}", Triggers = new List<Data.TriggerBase> { SetOn("DragCompleted", "Virtual1.Moved", "yes") } },
                    new Data.ToggleSwitch { Triggers = new List<Data.TriggerBase> { SetOn("Checked", "Virtual1.Fan", "On"), SetOn("Unchecked", "Virtual1.Fan", "Off") } },
                },
            }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Controls"), "shown" + run.Screen);

            // As the phone's renderers: the seek bar is dragged to 40, the switch is switched on.
            run.OnMainLoop(() =>
            {
                var slider = AppTests.Views(Shown).OfType<ExtendedSlider>().Single();
                ((ISliderController)slider).SendDragStarted();
                ((IElementController)slider).SetValueFromRenderer(Slider.ValueProperty, 40.0);
                slider.SendValueChangedByRenderer();
                ((ISliderController)slider).SendDragCompleted();
                ((IElementController)AppTests.Views(Shown).OfType<ExtendedSwitch>().Single()).SetValueFromRenderer(Switch.IsToggledProperty, true);
            });

            Assert.True(await AppRun.Until(() => run.CommService.GetVariableValue("Virtual1.Fan") == "On"), "switch" + run.Screen);
            Assert.Equal(("40", "yes"), (run.CommService.GetVariableValue("Virtual1.Level"), run.CommService.GetVariableValue("Virtual1.Moved")));
        }

        [Fact]
        public async Task ATimeSliderMovedToOneHourWritesOneHour()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1.Position" });
            await using var run = AppRun.CreateProject(device);
            AppTests.WritePages(run, null, ("Controls", new Data.Slider { Minimum = "0:00", Maximum = "2:00:00", Value = "{Binding Virtual1.Position}" }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Controls"), "shown" + run.Screen);

            // As the phone's renderer: the seek bar is dragged to 3600 seconds.
            run.OnMainLoop(() =>
            {
                var slider = AppTests.Views(Shown).OfType<ExtendedSlider>().Single();
                ((IElementController)slider).SetValueFromRenderer(Slider.ValueProperty, 3600.0);
                slider.SendValueChangedByRenderer();
            });

            await AppRun.Until(() => run.CommService.GetVariableValue("Virtual1.Position") != null);
            Assert.Equal("1:00:00", run.CommService.GetVariableValue("Virtual1.Position"));
        }

        [Fact]
        public async Task ASliderTakesANewLowerRangeFromItsVariables()
        {
            var device = new Data.VirtualDevice { Name = "Virtual1" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1.Min", DefaultValue = "50" });
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual1.Max", DefaultValue = "100" });
            await using var run = AppRun.CreateProject(device);
            AppTests.WritePages(run, null, ("Controls", new Data.Slider { Minimum = "{Binding Virtual1.Min}", Maximum = "{Binding Virtual1.Max}" }));
            await run.StartAsync();
            (double, double) Range() => AppTests.OnLoop(run, () => AppTests.Views(Shown).OfType<ExtendedSlider>().Select(s => (s.Minimum, s.Maximum)).SingleOrDefault());
            Assert.True(await AppRun.Until(() => Range() == (50, 100)), "shown" + run.Screen);

            // The range moves from 50..100 to 0..10.
            await run.CommService.SetVariableValueAsync("Virtual1.Max", "10", true);
            await run.CommService.SetVariableValueAsync("Virtual1.Min", "0", true);

            await AppRun.Until(() => Range() == (0, 10));
            Assert.Equal((0d, 10d), Range());
        }

        [Fact]
        public async Task AnAlvemexLinkOpensItsPage()
        {
            await using var run = AppRun.CreateProject();
            AppTests.WritePages(run, null, ("Home", new Data.Label { Text = "Welcome home" }), ("Lights", new Data.Label { Text = "Lights" }));
            await run.StartAsync();
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown?.Title) == "Home"), "shown" + run.Screen);

            Task opened = null;
            run.OnMainLoop(() => opened = run.Manager.HandleUriActivatedEvent(new Uri("alvemex://pages/Lights.xaml")));
            await opened.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal("Lights", AppTests.OnLoop(run, () => Shown?.Title));
        }

        [Fact]
        public async Task TheSignInPageTakesTheCodeFromTheRedirectItsWebViewIsSentTo()
        {
            await using var run = AppRun.CreateProject();
            await run.StartAsync();

            Task<string> code = null;
            run.OnMainLoop(() => code = run.Manager.DisplayOAuthDialog("Hub", "http://127.0.0.1:9/auth/authorize", "https://redirect.example/cb", false));
            Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => Shown is OAuthPage)), "sign-in page" + run.Screen);

            // As the platform's web view when the sign-in redirects: Navigating, which the page cancels.
            var redirect = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://redirect.example/cb?code=c1&state=s");
            run.OnMainLoop(() => ((IWebViewController)AppTests.Views(Shown).OfType<WebView>().Single()).SendNavigating(redirect));

            Assert.Equal("c1", await code.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.True(redirect.Cancel);
        }
    }
}
